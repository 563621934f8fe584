/*
 * Checks whether a product identified by code may be removed, then removes it from the year
 * database with its dependent rows and clears its RKACCGID entry in the company database.
 * CanDelete only looks at the product's RKACPMB2 balance row and leaves the reason in errorMsg.
 * Delete runs it unless validation is skipped, then DeleteProduct does the removal. Setup flags
 * switch optional blocks on, and the helpers that read the product's RKACCM21 row run before that
 * row is deleted.
 */
using System;
using System.Linq;
using System.Data;

namespace GarveRen.Delete
{
    /// <summary>
    /// Holds the code of one product; errorMsg is public so a caller can show why deletion was
    /// refused.
    /// </summary>
    internal class DeleteEntryM21:IDeleteEntry
    {
        Parameters objParameters;
        GlobalDataHolder objGlobal;
        string code = "";
        public string errorMsg = "";

        /// <summary>
        /// objParam may be null; then the RKACPMB2 balance row is kept, because its delete needs
        /// Action D.
        /// </summary>
        public DeleteEntryM21(string _code, Parameters objParam, GlobalDataHolder objGlobal)
        {
            code = _code;
            objParameters = objParam;
            this.objGlobal = objGlobal;
        }

        public bool CanDelete()
        {
            bool canDelete = true;

            if (CheckOpeningBalance())
            {
                return false;
            }

            return canDelete;
        }

        private bool CheckOpeningBalance()
        {
            bool found = false;
            DataTable dt = objGlobal.dbHandler_Year.GetDataTable("SELECT MB2F80,MB2F94,MB2F96 FROM RKACPMB2 WHERE MB2F01='" + code + "'");

            // No balance row means no opening stock and no transactions, so deletion is allowed.
            if (dt.Rows.Count == 0)
            {
                return found;
            }

            if (Convert.ToDouble(dt.Rows[0]["MB2F80"]) != 0)
            {
                found = true;
                errorMsg = "Product Contain Opening Stock, CanNot Delete Product.";
            }

            // Checked after opening stock, so the transaction message wins when both are non-zero.
            if (Convert.ToDouble(dt.Rows[0]["MB2F94"]) != 0 || Convert.ToDouble(dt.Rows[0]["MB2F96"]) != 0)
            {
                found = true;
                errorMsg = "Can't Delete Product, It Contain Transactions";
            }
            return found;
        }

        public bool Delete(bool checkValidation = true)
        {
            if (checkValidation && !(CanDelete()))
            {
                return false;
            }

            DeleteProduct();
            return true;
        }

        private void DeleteProduct()
        {
            if (objGlobal.objGlobalSetupData._MOBGRPSS)
            {
                DeleteMOB_Data();
            }

            if (objGlobal.objGlobalSetupData._GOLD)
            {
                DeleteGoldData();
            }

            if (objGlobal.objGlobalSetupData._BATCHSTOC || objGlobal.objGlobalSetupData._LOCATIONW || objGlobal.objGlobalSetupData._SHACCREQ)
            {
                DeleteBatchData();
            }

            if (objGlobal.objGlobalSetupData._SRNOSTOCK)
            {
                DeleteSrnoData();
            }
            // Only RKACCMOM rows whose MOMF02 is 'N' are removed.
            objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCMOM WHERE MOMF01='" + code + "' AND MOMF02='N'");

            objGlobal.dbHandler_Year.Delete("RKACCMDI", "MDIF01", code);
            objGlobal.dbHandler_Year.Delete("RKACCM46", "M46F02", code);
            objGlobal.dbHandler_Year.Delete("RKACCM21", "FIELD01", code);
            objGlobal.dbHandler_Year.Delete("RKACCM29", "M29F01", code);

            if (objParameters != null && objParameters.Action == Action.D)
            {
                objGlobal.dbHandler_Year.Delete("RKACPMB2", "MB2F01", code);
            }

            if (objGlobal.objGlobalSetupData._MEXREQ)
            {
                objGlobal.dbHandler_Year.Delete("RKACCE07", "E07F01", code);
            }

            if (objGlobal.objGlobalSetupData._LMYARD)
            {
                objGlobal.dbHandler_Year.Delete("RKACCM11", "FIELD01", code);
            }

            if (objGlobal.objGlobalSetupData._SRNOSTOCK)
            {
                objGlobal.dbHandler_Year.Delete("RKACCT92", "FIELD13", code);
            }

            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);
            objGlobal.dbHandler_Company.Delete("RKACCGID", "FIELD02", code);
        }

        /// <summary>
        /// Reads the group key PUX002 from the product row, deletes its RKACCM71 and RKACCM73 rows,
        /// then blanks PUX002.
        /// </summary>
        private void DeleteMOB_Data()
        {
            string MOBGRPSS = objGlobal.dbHandler_Year.GetFieldValue("SELECT PUX002 FROM RKACCM21 WHERE FIELD01='" + code + "'").ConvertToString();
            objGlobal.dbHandler_Year.Delete("RKACCM71", "FIELD01", MOBGRPSS);
            objGlobal.dbHandler_Year.Delete("RKACCM73", "FIELD01", MOBGRPSS);

            objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCM21 SET PUX002 = ''  WHERE FIELD01='" + code + "'");
        }

        /// <summary>
        /// Reads the RKACCT09 key for this product, deletes year RKACCG01 rows whose FIELD08 is the
        /// code, then company rows matching that key if one was found.
        /// </summary>
        private void DeleteGoldData()
        {
            string GIC = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD01 FROM RKACCT09 WHERE FIELD08='" + code + "'").ConvertToString();

            objGlobal.dbHandler_Year.Delete("RKACCG01", "FIELD08", code);

            if (!string.IsNullOrEmpty(GIC))
            {
                objGlobal.dbHandler_Company.Delete("RKACCG01", "FIELD02", GIC);
            }
        }

        private void DeleteBatchData()
        {
            // For flagged rows (FIELD14 true) it subtracts FIELD15 from FIELD04 and FIELD26 from
            // FIELD27, zeroes both and clears the flag; .F. is the DBF false literal. Example:
            // FIELD04 = 10 and FIELD15 = 10 leave FIELD04 = 0.
            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT11 SET FIELD04=FIELD04-FIELD15, FIELD27=FIELD27-FIELD26, FIELD26=0, FIELD15=0,FIELD14=.F. WHERE FIELD08='{0}' AND FIELD14 ", code));

            // Rows whose quantities now sum to zero are deleted; when the product's FIELD59 is
            // "Y", FIELD27 + FIELD28 must also be zero.
            if (objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD59 FROM RKACCM21 WHERE FIELD01='" + code + "'").ConvertToString() == "Y")
            {
                objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT11 WHERE FIELD08='{0}' AND (FIELD04 + FIELD15 + FIELD05)=0 AND (FIELD27 + FIELD28)=0", code));
            }
            else
            {
                objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT11 WHERE FIELD08='{0}' AND (FIELD04 + FIELD15 + FIELD05)=0", code));
            }

            if (objGlobal.objGlobalSetupData._SHACCREQ)
            {
                objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKASHR11 WHERE FIELD01='{0}'", code));
            }
        }

        private void DeleteSrnoData()
        {
            // The FIELD00 keys are read before the rows are deleted, since they are needed for the
            // company delete afterwards.
            DataTable srno = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD00 FROM RKACCT06 WHERE FIELD11='{0}' AND FIELD40='O'", code));
            objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT06 WHERE FIELD11='{0}' AND FIELD40='O'", code));
            // Builds a quoted, comma-separated list, for example 'A1','A2'; with no rows it is
            // empty and the company delete is skipped, avoiding an empty IN list.
            var distinctIds = string.Join(",", srno.AsEnumerable().Select(r => ("'" + r.Field<string>("FIELD00") + "'")));
            if (!string.IsNullOrWhiteSpace(distinctIds))
            {
                objGlobal.dbHandler_Company.ExecQuery("DELETE FROM RKACCGID WHERE FIELD01='YRT06' AND FIELD02 IN (" + distinctIds + ")");
            }
            srno = null; ;
        }
    }
}
