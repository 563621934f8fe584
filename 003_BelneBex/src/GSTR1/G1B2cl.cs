/*
 * Builds B2CL invoice tables from source DataTables in two shapes, one for a spreadsheet and one
 * for JSON. It then turns the JSON table into a list of B2CL models grouped by place of supply and
 * invoice, and can flatten such models back into the spreadsheet shape. GetExcelData and
 * GetJsonData first merge raw rows per invoice and rate through FilterData, while the New variants
 * copy rows one to one from B2cl-numbered columns. Every builder passes each row to isEmptyField,
 * which records missing mandatory fields in the shared errString. GetModel reads IGST_Amount, a
 * column the spreadsheet structure lacks, so it needs a table filled by a JSON builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    class G1B2cl
    {
        /// <summary>
        /// Accumulates the missing-field message across every isEmptyField call on this instance;
        /// nothing in the class clears it, so one instance reports on every row it has built.
        /// </summary>
        public String errString = "";

        public G1B2cl()
        {
        }

        #region EXCEL
        public DataTable GetExcelData(DataTable dtAll)
        {
            // The shared structure has no IGST, CGST or SGST columns, so only taxable value and
            // cess reach this table.
            DataTable _B2CLData = GetB2CLDataTableStructure();
            // FilterData returns anonymous objects, so dynamic lets the loop read their members by
            // name at run time.
            dynamic rawData = FilterData(dtAll);
            foreach (dynamic rd in rawData)
            {
                DataRow _dr = _B2CLData.NewRow();

                _dr["Invoice_Number"] = Convert.ToString(rd.InvNo).Trim();
                _dr["Invoice_Date"] = Utilities.FormatDateString(rd.Invdt, "dd-MMM-yyyy");
                _dr["Invoice_Value"] = rd.TotInvVal;
                _dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(rd.Pos));
                _dr["Rate"] = rd.Rate;
                _dr["Taxable_Value"] = rd.Taxable;
                _dr["Cess_Amount"] = rd.CessAmt;
                // This path has no source for the e-commerce GSTIN, so it stays blank, and
                // Sale_from_Bonded_WH is fixed at N for every row.
                _dr["ECommerceGSTN"] = "";
                _dr["Sale_from_Bonded_WH"] = "N";

                // The result is ignored here: a row with missing mandatory fields is still added,
                // and the problem is only recorded in errString.
                isEmptyField(_dr);
                _B2CLData.Rows.Add(_dr);
            }
            return _B2CLData;
        }

        /// <summary>
        /// The caller supplies the target table, which must already hold the SGST_Amount,
        /// IGST_Amount and CGST_Amount columns; rows are appended to whatever it already contains.
        /// </summary>
        public DataTable GetJsonData(DataTable _b2clData, DataTable dtAll)
        {
            dynamic rawData = FilterData(dtAll);

            _b2clData.TableName = "b2cl";

            foreach (dynamic rd in rawData)
            {
                DataRow _dr = _b2clData.NewRow();

                _dr["Invoice_Number"] = Convert.ToString(rd.InvNo).Trim();
                _dr["Invoice_Date"] = Utilities.FormatDateString(rd.Invdt, "dd-MM-yyyy");
                _dr["Invoice_Value"] = rd.TotInvVal;
                // Unlike the spreadsheet path, the place of supply is kept as the raw value, not
                // passed through GetStateNameWithCode.
                _dr["Place_Of_Supply"] = Convert.ToString(rd.Pos);
                _dr["Rate"] = rd.Rate;
                _dr["Taxable_Value"] = rd.Taxable;
                _dr["Cess_Amount"] = rd.CessAmt;
                _dr["ECommerceGSTN"] = "";
                _dr["SGST_Amount"] = rd.SGST;
                _dr["IGST_Amount"] = rd.IGST;
                _dr["CGST_Amount"] = rd.CGST;

                // break ends the whole loop, not just this row, so the failing group and every
                // later group are dropped and only the rows added before it are returned.
                if (isEmptyField(_dr))
                    break;

                _b2clData.Rows.Add(_dr);
            }

            return _b2clData;
        }

        /// <summary>
        /// Produces one entry per invoice number and rate pair. Taxable value, cess and the tax
        /// amounts are summed over the group, and every other value comes from the group's first
        /// row. For example, two lines of one invoice at rate 18 with taxable values 100 and 50
        /// become a single entry with 150.
        /// </summary>
        private dynamic FilterData(DataTable dtAll)
        {
            return (from m in dtAll.AsEnumerable()
                    group m by new
                    {
                        // Field<decimal> cannot hold DBNull, so a row with an empty rate throws
                        // InvalidCastException instead of forming a group of its own.
                        InvNo = m.Field<string>("TAFIELD12"),
                        Rate = m.Field<decimal>("T52F18")
                    } into g
                    orderby g.First()["T52F02"], g.First()["TAT41F83"], g.First()["TAFIELD12"], g.First()["T52F18"]
                    select new
                    {
                        InvNo = g.First()["TAFIELD12"],
                        Invdt = g.First()["T52F02"],
                        Pos = g.First()["T52F11"],
                        Taxable = g.Sum(y => y.Field<decimal>("T52F13")),
                        CessAmt = g.Sum(y => y.Field<decimal>("T52F39")),
                        IGST = g.Sum(y => y.Field<decimal>("T52F19")),
                        SGST = g.Sum(y => y.Field<decimal>("T52F15")),
                        UTGST = g.First()["T52F16"],
                        CGST = g.Sum(y => y.Field<decimal>("T52F17")),
                        TotInvVal = g.First()["TAFIELD06"],
                        Rate = g.First()["T52F18"],
                        EComGSTN = ""
                    }).ToList();
        }

        /// <summary>
        /// Copies each source row one to one, without grouping; B2cl008 to B2cl010 are skipped
        /// because the spreadsheet structure has no tax amount columns.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable _B2CLData = GetB2CLDataTableStructure();
            foreach (DataRow rd in dtAll.Rows)
            {
                DataRow _dr = _B2CLData.NewRow();

                _dr["Invoice_Number"] = rd["B2cl002"].ConvertToString();
                _dr["Invoice_Date"] = rd["B2cl003"].FormatDateString("dd-MMM-yyyy");
                _dr["Invoice_Value"] = rd["B2cl004"];
                _dr["Place_Of_Supply"] = rd["B2cl005"].ConvertToString();
                _dr["Rate"] = rd["B2cl006"];
                _dr["Taxable_Value"] = rd["B2cl007"];
                _dr["Cess_Amount"] = rd["B2cl011"];
                // Unlike GetExcelData, the e-commerce GSTIN here comes from column B2cl012.
                _dr["ECommerceGSTN"] = rd["B2cl012"].ConvertToString();
                _dr["Sale_from_Bonded_WH"] = "N";

                isEmptyField(_dr);
                _B2CLData.Rows.Add(_dr);
            }
            return _B2CLData;
        }

        public DataTable GetJsonDataNew(DataTable _b2clData, DataTable dtAll)
        {
            _b2clData.TableName = "b2cl";

            foreach (DataRow rd in dtAll.Rows)
            {
                DataRow _dr = _b2clData.NewRow();

                _dr["Invoice_Number"] = rd["B2cl002"].ConvertToString();
                _dr["Invoice_Date"] = rd["B2cl003"].FormatDateString("dd-MM-yyyy");
                _dr["Invoice_Value"] = rd["B2cl004"];
                // The JSON variant passes the place of supply through GetStateCodeFromString,
                // while GetExcelDataNew stores B2cl005 as text unchanged.
                _dr["Place_Of_Supply"] = rd["B2cl005"].GetStateCodeFromString();
                _dr["Rate"] = rd["B2cl006"];
                _dr["Taxable_Value"] = rd["B2cl007"];
                _dr["IGST_Amount"] = rd["B2cl008"];
                _dr["CGST_Amount"] = rd["B2cl009"];
                _dr["SGST_Amount"] = rd["B2cl010"];
                _dr["Cess_Amount"] = rd["B2cl011"];
                _dr["ECommerceGSTN"] = rd["B2cl012"].ConvertToString();

                // As in GetJsonData, the first row with a missing mandatory field stops the loop
                // and is not added.
                if (isEmptyField(_dr))
                    break;

                _b2clData.Rows.Add(_dr);
            }

            return _b2clData;
        }

        public List<B2CL> GetModel(DataTable dt)
        {
            List<B2CL> _lstB2CL = new List<B2CL>();

            // Field<string> requires Place_Of_Supply to be a string column; each distinct value
            // becomes one B2CL entry.
            List<string> lstPlaceOfSupply = dt.AsEnumerable().Select(s => s.Field<string>("Place_Of_Supply")).Distinct().ToList();

            foreach (var pos in lstPlaceOfSupply)
            {
                List<B2CLInvoice> _lstB2CLInvoices = new List<B2CLInvoice>();

                List<string> lstInvoiceNumber = dt.AsEnumerable().Where(r => r.Field<string>("Place_Of_Supply") == pos).Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();

                foreach (var invoiceNumber in lstInvoiceNumber)
                {
                    // Rows are matched on invoice number alone, so every line carrying this number
                    // is gathered into one invoice.
                    var inData = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);
                    DataTable dtInvData = inData.Any() ? inData.CopyToDataTable() : null;

                    B2CLInvoice _B2CLInvoice = new B2CLInvoice();
                    if (dtInvData != null && dtInvData.Rows.Count > 0)
                    {
                        // Header fields come from the invoice's first row, and the other rows
                        // contribute only item details.
                        _B2CLInvoice.inum = Convert.ToString(dtInvData.Rows[0]["Invoice_Number"]);
                        _B2CLInvoice.idt = Convert.ToString(dtInvData.Rows[0]["Invoice_Date"]);
                        _B2CLInvoice.val = Convert.ToDouble(dtInvData.Rows[0]["Invoice_Value"]);
                        // A blank GSTIN becomes null rather than an empty string.
                        _B2CLInvoice.etin = string.IsNullOrEmpty(Convert.ToString(dtInvData.Rows[0]["ECommerceGSTN"])) ? null : Convert.ToString(dtInvData.Rows[0]["ECommerceGSTN"]);
                        _B2CLInvoice.itms = new List<B2CLItem>();
                        for (int i = 0; i < dtInvData.Rows.Count; i++)
                        {
                            B2CLItemDetail _itmDetail = new B2CLItemDetail();
                            _itmDetail.csamt = Convert.ToDecimal(dtInvData.Rows[i]["Cess_Amount"]);
                            _itmDetail.txval = Convert.ToDecimal(dtInvData.Rows[i]["Taxable_Value"]);
                            _itmDetail.rt = Convert.ToDecimal(dtInvData.Rows[i]["Rate"]);
                            // Only the IGST amount is carried into the item detail; the CGST and
                            // SGST columns are not read.
                            _itmDetail.iamt = Convert.ToDecimal(dtInvData.Rows[i]["IGST_Amount"]);

                            B2CLItem _item = new B2CLItem();
                            // Items are numbered from 1 within each invoice, in row order: an
                            // invoice with rows at rates 12 and 18 gets items 1 and 2.
                            _item.num = i + 1;
                            _item.itm_det = _itmDetail;

                            _B2CLInvoice.itms.Add(_item);

                        }
                        _lstB2CLInvoices.Add(_B2CLInvoice);
                    }
                }

                // For example, a place of supply with invoice A on two rows and invoice B on one
                // row yields one B2CL holding two invoices with two and one items.
                if (_lstB2CLInvoices.Count > 0)
                    _lstB2CL.Add(new B2CL { pos = pos, inv = _lstB2CLInvoices });
            }

            return _lstB2CL;
        }

        /// <summary>
        /// Writes one row per item, repeating the invoice and place-of-supply values on each row. A
        /// null list returns null, and so does any exception, which is logged first.
        /// </summary>
        public DataTable GetDataTableFromJson(List<B2CL> jmodelB2CL)
        {
            DataTable excelData = null;
            try
            {
                if (jmodelB2CL != null)
                {
                    excelData = GetB2CLDataTableStructure();
                    foreach (var itm in jmodelB2CL)
                    {
                        foreach (var inv in itm.inv)
                        {
                            foreach (var im in inv.itms)
                            {
                                DataRow _dr = excelData.NewRow();
                                // The place-of-supply code is expanded with GetStateNameWithCode,
                                // matching the form GetExcelData writes.
                                _dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(itm.pos);
                                _dr["Invoice_Number"] = inv.inum;
                                _dr["Invoice_Date"] = inv.idt;
                                _dr["Invoice_Value"] = (object)inv.val ?? DBNull.Value;
                                _dr["ECommerceGSTN"] = inv.etin;
                                _dr["Rate"] = im.itm_det.rt;
                                _dr["Taxable_Value"] = im.itm_det.txval;
                                _dr["Cess_Amount"] = im.itm_det.csamt;
                                excelData.Rows.Add(_dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                excelData = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return excelData;
        }
        #endregion

        #region HELPERS
        /// <summary>
        /// Returns a new empty table on each call, so the builders never share rows; no method here
        /// fills Applicable_Percent_of_TaxRate, and the table has no tax amount columns.
        /// </summary>
        private DataTable GetB2CLDataTableStructure()
        {
            DataTable _B2CLData = new DataTable()
            {
                TableName = "b2cl",

                Columns = { { "Invoice_Number", typeof(string) },
                            { "Invoice_Date", typeof(string) },
                            { "Invoice_Value", typeof(decimal) },
                            { "Place_Of_Supply", typeof(string) },
                            { "Applicable_Percent_of_TaxRate", typeof(decimal) },
                            { "Rate", typeof(decimal) },
                            { "Taxable_Value", typeof(decimal) },
                            { "Cess_Amount", typeof(decimal) },
                            { "ECommerceGSTN", typeof(string) },
                            { "Sale_from_Bonded_WH", typeof(string) }
                }

            };
            return _B2CLData;
        }

        /// <summary>
        /// Returns true when any of invoice number, date or place of supply is blank. DBNull
        /// converts to an empty string, so empty cells count as blank. For example, a row missing
        /// number and place yields "Invoice Number, Place Of Supply".
        /// </summary>
        public Boolean isEmptyField(DataRow dr)
        {
            String mandFld = "";

            if (String.IsNullOrWhiteSpace(dr["Invoice_Number"].ToString()))
            {
                mandFld = "Invoice Number";
            }

            if (String.IsNullOrWhiteSpace(dr["Invoice_Date"].ToString()))
            {
                mandFld = String.IsNullOrWhiteSpace(mandFld) ? "Invoice date" : mandFld + ", Invoice date";
            }

            if (String.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
            {
                mandFld = String.IsNullOrWhiteSpace(mandFld) ? "Place Of Supply" : mandFld + ", Place Of Supply";
            }

            if (String.IsNullOrWhiteSpace(mandFld))
            {
                return false;
            }
            else
            {
                // The first failing row sets the prefixed message, and later ones are appended
                // after a comma without saying which row failed.
                if (String.IsNullOrWhiteSpace(errString))
                {
                    errString = "Check B2CL Section ->  Mandatory field list : "+  mandFld;
                }
                else
                {
                    errString = errString + ", " + mandFld;
                }
                return true;
            }
        }
        #endregion HELPERS
    }
}
