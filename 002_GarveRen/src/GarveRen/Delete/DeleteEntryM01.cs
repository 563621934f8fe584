/*
 * Checks whether an account identified by code may be removed, then removes it from the year
 * database with its dependent rows and clears its RKACCGID entry in the company database.
 * CanDelete runs a fixed sequence of checks and stops at the first one that finds a use, leaving
 * the reason in errorMsg. Delete calls CanDelete unless validation is skipped, then DeleteAccount
 * does the removal. Flags on objGlobal.objGlobalSetupData switch optional blocks on, and several
 * steps read fields of the account's RKACCM01 row, so they must run before that row is deleted.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace GarveRen.Delete
{
    /// <summary>
    /// Holds the code of one account to delete; errorMsg is public so a caller can show why
    /// CanDelete or Delete returned false.
    /// </summary>
    class DeleteEntryM01 : IDeleteEntry
    {
        Parameters objParameters;
        GlobalDataHolder objGlobal;
        string code = "";
        public string errorMsg = "";

        /// <summary>
        /// objParam is optional; when it is null, DeleteM01 keeps the RKACAMB1 balance row, because
        /// that delete needs Parameters with Action D.
        /// </summary>
        public DeleteEntryM01(string _code, GlobalDataHolder objGlobal, Parameters objParam = null)
        {
            code = _code;
            objParameters = objParam;
            this.objGlobal = objGlobal;
        }

        /// <summary>
        /// Each check returns true when it finds something that blocks deletion, and the method
        /// returns false at the first such check, so later checks and their messages are skipped.
        /// </summary>
        public bool CanDelete()
        {
            bool canDelete = true;

            if (CheckDefaultAcouont())
            {
                errorMsg = "Default Account Cant Be Deleted";
                return false;
            }

            if (CheckClsAccOpendByGroupMaster())
            {
                errorMsg = "Check for Closing Stock Account opened by Group Master Module";
                return false;
            }

            // Applies only when the setup locks audited accounts; an account whose M01F03 is "A"
            // is then refused.
            if (objGlobal.objGlobalSetupData._AUDACCLOC && objGlobal.dbHandler_Year.GetFieldValue("SELECT M01F03 FROM RKACCM01 WHERE FIELD01='" + code + "'").ConvertToString() == "A")
            {
                errorMsg = "Audited Account Can't be Deleted if Lock Audited Accounts is Yes";
                return false;
            }

            // No message is set here because CheckOpeningBalance writes its own, which differs for
            // opening balance and for transactions.
            if (CheckOpeningBalance())
            {
                return false;
            }

            if (CheckBillChalan())
            {
                errorMsg = "Challan / Bill Present For This Account";
                return false;
            }

            if (CheckCashPartyChallnBill())
            {
                errorMsg = "Can't Delete, Challan / Bill Present";
                return false;
            }

            if (CheckAccInStockProduct())
            {
                errorMsg = "Account cannot be deleted, because it is selected as stock a / c. in product";
                return false;
            }

            if (CheckPOS())
            {
                errorMsg = "Account can't be deleted, Selected In Bill Type";
                return false;
            }

            return canDelete;
        }

        /// <summary>
        /// Matches the first five characters against a prefix list, or the whole code against two
        /// fixed codes; for example "AGSTL123" gives "AGSTL", which is in the list, so it returns
        /// true.
        /// </summary>
        private bool CheckDefaultAcouont()
        {
            bool found = false;

            if (new string[] { "AGSTL", "AGSTI", "AGSTP", "AGSTX", "AGSTO" }.Contains(code.JSubstring(0, 5)) || new string[] { "AGST0076", "AGST0077" }.Contains(code))
            {
                found = true;
            }

            return found;
        }

        private bool CheckClsAccOpendByGroupMaster()
        {
            bool found = false;

            return found;
        }

        private bool CheckVehicalSallerMaster()
        {
            bool found = false;

            if (!string.IsNullOrEmpty(objGlobal.dbHandler_Year.GetFieldValue("SELECT EXUK0002 FROM RKACCM01 WHERE FIELD01='" + code + "'").ConvertToString()))
            {
                errorMsg = "Account is made from Vehicle Master or seller Master";
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Reads the first balance row for the account; with no row it returns false. MB1F97 or
        /// MB1F98 non-zero means transactions, and MB1F90 non-zero means an opening balance.
        /// </summary>
        private bool CheckOpeningBalance()
        {
            bool found = false;
            DataTable dt = objGlobal.dbHandler_Year.GetDataTable("SELECT MB1F90,MB1F97,MB1F98 FROM RKACAMB1 WHERE MB1F01='" + code + "'");

            if (dt.Rows.Count > 0)
            {
                if (Convert.ToDouble(dt.Rows[0]["MB1F97"]) != 0 || Convert.ToDouble(dt.Rows[0]["MB1F98"]) != 0)
                {
                    found = true;
                    errorMsg = "Account cannot be deleted, because transaction is present";
                }

                // Runs after the transaction test, so its message wins when both apply; for
                // example MB1F98 = 5 and MB1F90 = 100 gives the opening balance message.
                if (Convert.ToDouble(dt.Rows[0]["MB1F90"]) != 0)
                {
                    found = true;
                    errorMsg = "Account cannot be deleted, because Opening Balance is present";
                }
            }

            return found;
        }

        /// <summary>
        /// Any RKACCT02 row whose FIELD12 holds this code blocks deletion.
        /// </summary>
        private bool CheckBillChalan()
        {
            bool found = false;

            if (objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCT02 WHERE FIELD12='" + code + "'") > 0)
            {
                found = true;
            }

            return found;
        }

        private bool CheckAccountInUsed()
        {
            bool found = false;
            
            int account = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCM45 WHERE FIELD04 = '" + code + "' OR FIELD08 = '" + code + "'");
            int account1 = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCM46 WHERE M46F13='" + code + "'");
            int account2 = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCM52 WHERE FIELD11 = '" + code + "' OR FIELD12 = '" + code + "' OR FIELD14 = '" + code + "'");
            int account4 = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCM48 WHERE FIELD01  = '" + code + "' OR FIELD01  = '" + code + "'");

            if (account > 0 || account1 > 0 || account2 > 0 || account4 > 0)
            {
                errorMsg = "account is selected in Invoice / Expense ";

                if (account4 > 0)
                {
                    errorMsg = "Account Used Capital/ Asset / Loan Definition, Cannot Delete";
                }

                found = true;
            }
            return found;
        }

        private bool CheckTDSAccount()
        {
            bool found = false;
            
            int account = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) " +
                                                                 " FROM RKACCM85 WHERE M85F02 = '" + code + "' OR " +
                                                                 "  M85F05 = '" + code + "'");


            int account1 = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) " +
                                                                "  FROM RKACCT43 WHERE FIELD07 LIKE '%" + code + "%'");

            if (account > 0 || account1 > 0)
            {
                found = true;
            }
            return found;
        }

        private bool CheckBToBAcc()
        {
            bool found = false;

            if (objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) " +
                                                                "  FROM RKACCT05 WHERE FIELD05 = '" + code + "'") > 0)
            {
                found = true;
            }

            return found;
        }

        private bool CheckCashPartyChallnBill()
        {
            bool found = false;

            if (objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCT41 WHERE FIELD31='" + code + "'") > 0)
            {
                found = true;
            }

            return found;
        }

        private bool CheckAccInStockProduct()
        {
            bool found = false;

            if (objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCM21 WHERE FIELD76 = '" + code + "'") > 0)
            {
                found = true;
            }
            return found;
        }

        private bool CheckAccountInExise()
        {
            bool found = false;

            int account = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCT02 WHERE FIELD91 = '" + code + "'");
            int account1 = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCT11 WHERE FIELD33 = '" + code + "' OR " +
                                                                      " FIELD34 = '" + code + "' OR " +
                                                                      " FIELD31 LIKE '%" + code + "%'");

            int account5 = objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCT41 WHERE FIELD91  = '" + code + "'");

            if (account > 0 || account1 > 0 || account5 > 0)
            {
                found = true;
            }

            return found;
        }

        private bool CheckAccForCAModual()
        {
            bool found = false;

            if (objGlobal.dbHandler_Year.GetRecordCount("SELECT COUNT(*) FROM RKACCM21 WHERE PUV006 = '" + code + "'") > 0)
            {
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Reads the bill type setting stored under GEPS0006 and blocks deletion when the account
        /// code appears anywhere in it.
        /// </summary>
        private bool CheckPOS()
        {
            bool found = false;
            string val = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD13 FROM RKACCF02 WHERE FIELD01='GEPS0006'").ConvertToString();
            // When the setting is empty, a built-in default bill type list is searched instead.
            if (string.IsNullOrEmpty(val))
            {
                val = "BL000001#~$~#Cash Bill #~$~#ACASHACT#~$~#POSA01#~$~#POSC01#~$~#F#~$~#01#~$~##~$~##~$~##~$~#"
                + "$@#@$BL000002#~$~#Debit Bill#~$~##~$~#POSA02#~$~#POSC02#~$~#V#~$~#02#~$~##~$~##~$~##~$~#";
            }
            // A plain substring test over the whole string, so the code counts if it appears
            // inside any field or longer value.
            if (val.Contains(code))
            {
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Passing false skips CanDelete and deletes unconditionally; errorMsg is then left
        /// unchanged.
        /// </summary>
        public bool Delete(bool checkValidation = true)
        {
            if (checkValidation && !(CanDelete()))
            {
                return false;
            }

            DeleteAccount();
            return true;
        }

        /// <summary>
        /// Order matters: the B2B, cost centre and TDS salary steps read the account's RKACCM01
        /// row, which is removed only near the end.
        /// </summary>
        private void DeleteAccount()
        {
            // For bill-to-bill setups and accounts whose FIELD08 is "2", a VouBase keyed "OPBL" +
            // code with action D removes the opening B2B data.
            if (objGlobal.objGlobalSetupData._BILLTOBIL && objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD08 FROM RKACCM01 WHERE FIELD01='" + code + "'").ConvertToString() == "2")
            {
                var objD = new VouBase("OPBL"+ code, Action.D.ToString(), "", objGlobal, objParameters);
                objD.DeleteB2BData();
            }
            if (objGlobal.objGlobalSetupData._COSTCENT)
            {
                DeleteCostData();
            }

            if (objGlobal.objGlobalSetupData._GOLD)
            {
                DeleteGoldData();
            }

            DeleteM01();
            DeleteM48();

            if (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS)
            {
                objGlobal.dbHandler_Year.Delete("RKACCM85", "M85F02", code);
            }

            // Salary TDS rows in RKACCCV1 are removed only for accounts whose FIELD22 is "L".
            if (objGlobal.objGlobalSetupData._TDSSALARY && objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD22 FROM RKACCM01 WHERE FIELD01='" + code + "'").ConvertToString() == "L")
            {
                objGlobal.dbHandler_Year.Delete("RKACCCV1", "FIELD05", code);
            }

            // The GST tables are touched only when their DBF file exists in the year folder, so
            // Delete is not run against a table that is not there.
            if ((File.Exists(Path.Combine(objGlobal.YearFilePath, "RKGSTR05.DBF"))))
            {
                objGlobal.dbHandler_Year.Delete("RKGSTR05", "GR05F01", code);
            }

            if ((File.Exists(Path.Combine(objGlobal.YearFilePath, "RKGSTR06.DBF"))))
            {
                objGlobal.dbHandler_Year.Delete("RKGSTR06", "GR06F01", code);
            }

            // The account master row goes last among the year tables; the company RKACCGID entry
            // is removed through the company handler.
            objGlobal.dbHandler_Year.Delete("RKACCM01", "FIELD01", code);
            objGlobal.dbHandler_Company.Delete("RKACCGID", "FIELD02", code);
        }

        private void DeleteBToBData()
        {
            string OPBLGIC = "OPBL" + code;

            string GIC = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD03 FROM RKACCT05 WHERE FIELD01='" + OPBLGIC + "'").ConvertToString();

            objGlobal.dbHandler_Year.Delete("RKACCT05", "FIELD01", OPBLGIC);

            if (!string.IsNullOrEmpty(GIC))
            {
                objGlobal.dbHandler_Company.Delete("RKACCGID", "FIELD02", GIC);
            }
        }

        /// <summary>
        /// Removes the opening cost centre entry, keyed "OPCC" + code, for accounts of listed types
        /// that are kept cost-centre-wise.
        /// </summary>
        private void DeleteCostData()
        {
            string accType = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD07 FROM RKACCM01 WHERE FIELD01='" + code + "'").ConvertToString();
            string costCenterWise = objGlobal.dbHandler_Year.GetFieldValue("SELECT EXUF0001 FROM RKACCM01 WHERE FIELD01='" + code + "'").ConvertToString();

            // The type test is a substring search of the comma-separated list, so "BK" matches;
            // costCenterWise must be exactly "Y".
            if ("TS,TP,PT,IN,FA,BK,CS,RS,CA,DA,LA,PR,CL,TX,PV,PR,SL,UL,PL,SA,CP,IV,LI,ME,XC,ET".Contains(accType) && costCenterWise == "Y")
            {
                string OPCC = "OPCC" + code;

                // The linked RKACCGID key is read before the RKACCT09 row is deleted, since it
                // cannot be read afterwards; an empty key skips the company delete.
                string GIC = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD03 FROM RKACCT09 WHERE FIELD01='" + OPCC + "'").ConvertToString();

                objGlobal.dbHandler_Year.Delete("RKACCT09", "FIELD01", OPCC);

                if (!string.IsNullOrEmpty(GIC))
                {
                    objGlobal.dbHandler_Company.Delete("RKACCGID", "FIELD02", GIC);
                }
            }
        }

        /// <summary>
        /// Reads the RKACCT09 key for this account, deletes the year RKACCG01 rows whose FIELD09 is
        /// the code, then company RKACCG01 rows matching that key if one was found.
        /// </summary>
        private void DeleteGoldData()
        {
            string GIC = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD01 FROM RKACCT09 WHERE FIELD09='" + code + "'").ConvertToString();

            objGlobal.dbHandler_Year.Delete("RKACCG01", "FIELD09", code);

            if (!string.IsNullOrEmpty(GIC))
            {
                objGlobal.dbHandler_Company.Delete("RKACCG01", "FIELD02", GIC);
            }
        }

        private void DeleteM01()
        {
            // The balance row is deleted only when Parameters is given with Action D; otherwise it
            // is left in place.
            if (objParameters != null && objParameters.Action == Action.D)
            {
                objGlobal.dbHandler_Year.Delete("RKACAMB1", "MB1F01", code);
            }


            objGlobal.dbHandler_Year.Delete("RKACCM12", "M12F01", code);
            objGlobal.dbHandler_Year.Delete("RKACCM02", "FIELD01", code);
            objGlobal.dbHandler_Year.Delete("RKACCMDI", "MDIF01", code);
            // Deletes RKACCMXX rows whose FIELD00, taken from its seventh character onward, equals
            // the code.
            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);
            objGlobal.dbHandler_Year.Delete("RKACCT50", "FIELD01", code);

            // If a product uses this account as its stock account (RKACCM21.FIELD76), that product
            // is repointed to the closing account FIELD25 of its group (FIELD77 in RKACCM11), or
            // its stock account is blanked when the group has none.
            string stockAcc = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD01 FROM RKACCM21 WHERE FIELD76='" + code + "'").ConvertToString();
            if (!string.IsNullOrEmpty(stockAcc))
            {
                string proGRP = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD77 FROM RKACCM21 WHERE FIELD76='" + code + "'").ConvertToString();
                string cls_Acc = objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD25 FROM RKACCM11 WHERE FIELD01='" + proGRP + "'").ConvertToString();
                if (!string.IsNullOrEmpty(cls_Acc))
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCM21 SET FIELD76='{0}' WHERE FIELD01='{1}'", cls_Acc, stockAcc));

                }
                else
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCM21 SET FIELD76='' WHERE FIELD01='{0}'", stockAcc));

                }
            }
            objGlobal.dbHandler_Year.Delete("RKACCM22", "FIELD02", code);
        }

        private void DeleteM48()
        {
            // Only RKACCM48 rows whose FIELD04 is C, A or L are removed for this account; rows
            // with other FIELD04 values stay.
            objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCM48 WHERE FIELD04 IN ('C','A','L') AND FIELD01='" + code + "'");
        }

    }
}
