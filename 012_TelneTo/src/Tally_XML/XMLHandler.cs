/*
 * Drives one export: opens the source data through DbHandler, loads a master or a transaction
 * DataSet depending on the export type, builds the matching envelope model, and hands it to
 * XMLExportManager to write the file. Export type "M" selects masters and "T" transactions; any
 * other value yields false. Failures are logged and turn into a false result, and the connection
 * is closed in a finally block whatever the outcome.
 */
using TelneTo.Class;
using System;


namespace TelneTo.Tally_XML
{
    public class XMLHandler
    {
        public DbHandler dbH;

        /// <summary>
        /// Passed to the DbHandler constructor; PrepareXMLFile uses whatever value it holds at call
        /// time.
        /// </summary>
        public string ReturnPeriod { get; set; }

        public bool PrepareXMLFile(string _dbPath, string expPath, string expType)
        {
            try
            {

                System.Data.DataSet ds = null;

                // A new handler per call replaces dbH, so the field reflects only the latest
                // export.
                dbH = new DbHandler(_dbPath, ReturnPeriod);
                if (dbH.isConnected)
                {
                    if (expType == "M")
                    {
                        ds = dbH.TallXMLMaster_LoadData();
                    }
                    else if (expType == "T")
                    {
                        ds = dbH.TallyXMLVoucher_LoadData();
                    }
                }
                else
                {
                    // Returns before any writer is opened, so an existing file at expPath stays
                    // untouched.
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }

                XMLExportManager xmlMngr = new XMLExportManager();
                // For an unknown expType no DataSet was loaded, and the switch falls through to
                // return false.
                switch (expType)
                {
                    case "M":
                        return xmlMngr.XML_Export_Master(expPath, ProcessForXMLData_Master(ds));
                    case "T":
                        return xmlMngr.XML_Export_Voucher(expPath, ProcessForXMLData_Voucher(ds));

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                // Runs on every path, including the early return for a failed connection, so the
                // connection manager is closed once per call when present.
                if (dbH.conManager != null)
                    dbH.conManager.Close();
            }
            return false;
        }

        /// <summary>
        /// Builds the fixed ImportData header and "All Master" request description, sets the
        /// current company from the first row of table M00, and fills the message list from
        /// MasterReport. Exceptions are logged here and rethrown, so PrepareXMLFile logs them a
        /// second time and returns false.
        /// </summary>
        private Master.ENVELOPE ProcessForXMLData_Master(System.Data.DataSet ds)
        {
            Master.ENVELOPE model = new Master.ENVELOPE();
            Common commn = new Common();
            try
            {
                GlobalClass.WriteLog("Process Started : - Generate XML Master File.....!!!!!!",GlobalClass.LogType.Info);
                Master.MasterReport mr = new Master.MasterReport();

                // Fix for Header and Body
                model.HEADER = new Master.HEADER();
                model.HEADER.TALLYREQUEST = "ImportData";
                model.BODY = new Master.BODY();
                model.BODY.IMPORTDATA = new Master.IMPORTDATA();

                model.BODY.IMPORTDATA.REQUESTDESC = new Master.REQUESTDESC();
                model.BODY.IMPORTDATA.REQUESTDESC.REPORTNAME = "All Master";

                model.BODY.IMPORTDATA.REQUESTDESC.STATICVARIABLES = new Master.STATICVARIABLES();
                model.BODY.IMPORTDATA.REQUESTDESC.STATICVARIABLES.SVCURRENTCOMPANY = commn.GetComapnyName(ds.Tables["M00"]);

                model.BODY.IMPORTDATA.REQUESTDATA = new Master.REQUESTDATA();
                // This empty list is replaced two lines later by the one GetMasterModel returns.
                model.BODY.IMPORTDATA.REQUESTDATA.TALLYMESSAGE = new System.Collections.Generic.List<Master.TALLYMESSAGE>();

                // Preapare List Form Datatable and assign this list to BODY - IMPORTDATA - REQUESTDATA - TALLYMESSAGE model
                model.BODY.IMPORTDATA.REQUESTDATA.TALLYMESSAGE = mr.GetMasterModel(ds);
                GlobalClass.WriteLog("XML Master File Generated Successfully.....!!!!!!", GlobalClass.LogType.Info);
                return model;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                throw;
            }
        }

        /// <summary>
        /// Same envelope as the master build, including the "All Master" report name, but with
        /// TALLYMESSAGE filled from Voucher.GetVoucherModel; it logs success without a start entry,
        /// and it also rethrows after logging.
        /// </summary>
        private Transaction.ENVELOPE ProcessForXMLData_Voucher(System.Data.DataSet ds)
        {
            Transaction.ENVELOPE model = new Transaction.ENVELOPE();
            Common commn = new Common();
            try
            {
                Transaction.Voucher resultVoucher = new Transaction.Voucher();
                model.HEADER = new Transaction.HEADER();
                model.HEADER.TALLYREQUEST = "ImportData";
                model.BODY = new Transaction.BODY();
                model.BODY.IMPORTDATA = new Transaction.IMPORTDATA();

                model.BODY.IMPORTDATA.REQUESTDESC = new Transaction.REQUESTDESC();
                model.BODY.IMPORTDATA.REQUESTDESC.REPORTNAME = "All Master";

                model.BODY.IMPORTDATA.REQUESTDESC.STATICVARIABLES = new Transaction.STATICVARIABLES();
                model.BODY.IMPORTDATA.REQUESTDESC.STATICVARIABLES.SVCURRENTCOMPANY = commn.GetComapnyName(ds.Tables["M00"]);

                model.BODY.IMPORTDATA.REQUESTDATA = new Transaction.REQUESTDATA();
                model.BODY.IMPORTDATA.REQUESTDATA.TALLYMESSAGE = new System.Collections.Generic.List<Transaction.TALLYMESSAGE>();

                // Preapare List Form Datatable and assign this list to BODY - IMPORTDATA - REQUESTDATA - TALLYMESSAGE model
                model.BODY.IMPORTDATA.REQUESTDATA.TALLYMESSAGE = resultVoucher.GetVoucherModel(ds);
                GlobalClass.WriteLog("XML Transaction File Generated Successfully.....!!!!!!", GlobalClass.LogType.Info);
                return model;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                throw;
            }
        }
    }
}
