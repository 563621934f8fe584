/*
 * Turns one incoming sales-order voucher into rows on the tables held by a VouBase, then has
 * VouBase validate and store them. A delete is logged in Z01 and passed to VouBase.Delete, unless
 * an invoice already points at the order. An add or edit fills T41 from the header dictionary and
 * one T02 row per line dictionary, then adds T40, T14, optional T08, Z01 and T49 rows. Calls run
 * in the order PreSave, Delete (edits only), VouValid, Save. The instance fields prefix and sufix
 * carry the number from GetVouNo into UpdateLastInsertedId.
 */
using JalneLia.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace JalneLia.Import
{
   public class SOHandler : IVouHandler
    {
        DbHandler _dbh;
        SyncConfig _sConfig;
        msyncMain _objMSync;
        /// <summary>
        /// GetVouNo fills prefix and sufix through ref, and they are handed back to
        /// UpdateLastInsertedId after the save. As fields, they keep their last values between Save
        /// calls.
        /// </summary>
        int sufix=0;
        string vouType = "";
        string prefix="";
       public SOHandler(DbHandler dbH, SyncConfig sConfig,msyncMain objMSync)
       {
            _dbh = dbH;
            _sConfig = sConfig;
            _objMSync = objMSync;            
       }
     
        public void Save(VoucherData vd)
        {            
            // The header's FIELD99 selects the voucher type. Every header dictionary must contain
            // it, because it is read again for T41, T02 and Z01.
            vouType = vd.RKACCT41["FIELD99"].ConverttoString();
            
            VouBase vBase = new VouBase(_dbh, _sConfig, vouType, vd,_objMSync);
            if (vd.OPR == ActionType.D.ToString())
            {
                // A delete stops silently once any RKACCT02 row carries this voucher code in the
                // first 12 characters of FIELD14. In that case nothing is logged or removed.
                string vouCode = vBase.GetVouCode(vd.GUID);
                if (IsInvoiceGenerated(vouCode))
                {
                    return;
                }
                // Z01 is filled only when VouBase has that table. The same random value goes into
                // ZM01F01 and ZM01F02, and the row records the table name, voucher code, year and
                // the current time.
                if (vBase.Z01 != null)
                {
                    DataRow zRow = vBase.Z01.NewRow();
                    string GUIDValue = vBase.GenRandomNo();
                    zRow["ZM01F01"] = GUIDValue;
                    zRow["ZM01F02"] = GUIDValue;
                    zRow["ZM01F06"] = vd.OPR;
                    zRow["ZM01F08"] = vd.RKACCT41["FIELD99"];
                    zRow["ZM01F03"] = "YR.RKACCT41";
                    zRow["ZM01F04"] = vouCode;
                    zRow["ZM01F05"] = "TRAN";
                    zRow["ZM01F07"] = _sConfig.CurrentYear;
                    zRow["ZM01F09"] = "Y";
                    zRow["ZM01F13"] = GlobalClass.STOD(DateTime.Now.ToString("yyyyMMddHHmmss"));                   
                    vBase.Z01.Rows.Add(zRow);
                }                
                vBase.Delete();
                return;
            }
            DataRow row = vBase.T41.NewRow();
            foreach (string i in vd.RKACCT41.Keys)
            {
                // Every key of the header dictionary must be a T41 column, or the indexer throws.
                row[i] = vd.RKACCT41[i];
            }
            row["FIELD98"] = vd.RKACCT41["FIELD99"];
            row["FIELD06"] = vd.RKACCT41["FIELD06"];
            row["FIELD07"] = vd.RKACCT41["FIELD07"];
            // On a new row an unset FIELD17 is DBNull, whose string form is empty. So the default
            // applies both when the key was absent and when it was sent blank.
            if (vBase.T41.Columns.Contains("FIELD17") && row["FIELD17"].ToString() == "")
            {
                row["FIELD17"] = "U0000000";
            }
            if (vd.OPR == ActionType.A.ToString())
            {
                // For an add, the number comes from the voucher series, falling back to MOB/ when
                // no series is set.
                string vSrno = vBase.GetVoucherSeries();
                if (vSrno == "")
                {
                    vSrno = "MOB/";
                }
               row["FIELD12"] = vBase.GetVouNo(Convert.ToString(vd.RKACCT41["FIELD99"]),ref prefix,ref sufix, vSrno);
               // T41FVNO is prefix plus sufix right-aligned to width 6 for versions 9.5 to 9.7,
               // and to width 5 otherwise. For example, prefix SO and sufix 12 under 9.7 give SO,
               // four spaces, then 12.
               row["T41FVNO"] = prefix + sufix.ToString().PadLeft(_sConfig.MiracleVersionNo == "9.5" || _sConfig.MiracleVersionNo == "9.6" || _sConfig.MiracleVersionNo == "9.7" ? 6 : 5, ' ');
               // FIELD02 must already hold a DateTime, or the cast throws.
               row["T41F83"] = vBase.GetVouSequence((DateTime)row["FIELD02"], "Rkacct41", "t41f83");                
            }
            else
            {
                DataTable dtT41 = new DataTable();
                // An edit keeps the stored voucher number by reading FIELD12 and T41FVNO back from
                // RKACCT41, using the code found for the GUID. When no row matches, the values
                // keep whatever the header supplied.
                _dbh.conManager.GetData("SELECT FIELD12,T41FVNO FROM YR" + _sConfig.CurrentYear + "\\RKACCT41 WHERE FIELD01='" + vBase.GetVouCode(vd.GUID) + "'", ref dtT41);
                if (dtT41.Rows.Count > 0)
                {
                    row["FIELD12"] = dtT41.Rows[0]["FIELD12"];
                    row["T41FVNO"] = dtT41.Rows[0]["T41FVNO"];
                }
            }
            vBase.T41.Rows.Add(row);
            //Audit Stage           
            if (vd.OPR == ActionType.E.ToString() || (vd.OPR == ActionType.D.ToString()))
            {
                // An audited voucher, or one an invoice already refers to, is left unchanged, and
                // the tables filled so far are not saved.
                if (vBase.ISAuditedVoucher() || (this.IsInvoiceGenerated(vBase.T41.Rows[0]["Field01"].ToString())))
                {
                    return;
                }
            }
            List<string> IgstColCodes = new List<string>();
            //--Added in 9.7.2
            if (_sConfig._mStruct._GstExpense != null)
            {
                // Expense rows with a blank FIELD04 give IA column names built from FIELD54; for
                // example, a FIELD54 of 3 gives IA3.
                for (int p = 0; p < _sConfig._mStruct._GstExpense.Rows.Count; p++)
                {
                    if (_sConfig._mStruct._GstExpense.Rows[p]["FIELD04"].ToString() == "")
                    {
                        IgstColCodes.Add("IA" + _sConfig._mStruct._GstExpense.Rows[p]["FIELD54"].ToString());//KEY USE IN LOOP ALSO
                    }
                }
            }                                    
            foreach (Dictionary<string, object> i in vd.RKACCT02)
            {
                DataRow row1 = vBase.objT02.T02.NewRow();
                string strIGstCols = "";
                foreach (string j in i.Keys)
                {
                    // Each line key must be a T02 column. Keys are trimmed before they are used as
                    // column names.
                    row1[j.Trim()] = i[j];
                    if (j == "FIELD09")
                    {
                        // FIELD09 is stored right-aligned to four characters, so 7 becomes three
                        // spaces followed by 7.
                        row1[j.Trim()] = i[j].ToString().PadLeft(4, ' ');
                    }
                    //Added in 9.7.2
                    if (IgstColCodes.Count > 0 && IgstColCodes.Contains(j) && i[j].ToString() == "")                        
                    {
                            // Listed IA columns that were sent blank are gathered into a comma
                            // list, to be filled later with the GST account found below.
                            strIGstCols = strIGstCols + (strIGstCols == "" ? "" : ",") + j; 
                    }
                }
                row1["FIELD98"] = vd.RKACCT41["FIELD99"];
                row1["FIELD99"] = vd.RKACCT41["FIELD99"];
                row1["FIELD02"] = vd.RKACCT41["FIELD02"];
                // Every line repeats header values: the voucher type, the date and the header's
                // FIELD04.
                row1["FIELD12"] = vd.RKACCT41["FIELD04"];

                if (vd.RKACCT41.ContainsKey("FIELD31") && !string.IsNullOrWhiteSpace(Convert.ToString(vd.RKACCT41["FIELD31"])))
                {
                    // T02F24 takes FIELD31 when it was sent and is not blank; otherwise it takes
                    // FIELD04.
                    row1["T02F24"] = vd.RKACCT41["FIELD31"];
                }
                else
                {
                    row1["T02F24"] = vd.RKACCT41["FIELD04"];
                }
                
                row1["T02F37"] = vd.RKACCT41["FIELD16"];                
                // The header's FIELD02 must be a DateTime here too, or the cast throws.
                row1["T02F83"] = vBase.GetVouSequence((DateTime)vd.RKACCT41["FIELD02"], "Rkacct02", "T02F83");

                string gstAccount = "";
                GSTExpenseSalesAcc objGst = new GSTExpenseSalesAcc(_dbh, _sConfig);
                DataTable dtItem = new DataTable();
                // Looks up the item by the line's FIELD03, doubling any quotes so the code fits
                // inside the SQL literal.
                _dbh.conManager.GetData(string.Format("SELECT FIELD02, FIELD11, FIELD12, FIELD77, m21f27 FROM YR{0}\\RKACCM21 WHERE FIELD01='{1}'", _sConfig.CurrentYear, row1["FIELD03"].ConverttoString().Replace("'", "''")), ref dtItem);
                // The account stays empty unless T41 already has its row, the item exists and a
                // GST invoice structure is loaded.
                if (vBase.T41.Rows.Count > 0 && dtItem.Rows.Count > 0 && _sConfig._mStruct._GstInvoice != null)
                {
                    gstAccount = objGst.GetGSTAccount("SS", vBase.T41.Rows[0]["Field13"].ToString().Trim(), dtItem.Rows[0]["FIELD77"].ToString().Trim(),
                                             dtItem.Rows[0]["m21f27"].ToString().Trim(), dtItem.Rows[0]["FIELD11"].ToString().Trim(),
                                             dtItem.Rows[0]["FIELD12"].ToString().Trim());
                }
                if (strIGstCols!="")
                {
                    foreach (string Col in strIGstCols.Split(new char[] { ',' }))
                    {
                        row1[Col] = gstAccount;
                    }
                    
                }
                //------End 9.7.2
                if( row1["Field16"].ToString()=="")
                {
                    // A FIELD16 sent with the line is kept; only a blank one takes the GST
                    // account.
                    row1["Field16"] = gstAccount;
                }                
                vBase.objT02.T02.Rows.Add(row1);
            }

            DataRow row2 = vBase.T40.NewRow();
            row2["T40F02"] = vd.RKACCT40;
            vBase.T40.Rows.Add(row2);

            DataRow row3 = vBase.T14.NewRow();
            row3["T14F04"] = vd.RKACCT41["FIELD04"];
            row3["T14F31"] = vd.RKACCT41["FIELD04"];
            vBase.T14.Rows.Add(row3);

            // T08 rows are made only when RKACCT08 data is present. T08Process reads T41's first
            // row, which has already been added at this point.
            if (vd.RKACCT08 != null && vd.RKACCT08.Count > 0)
            {
                vBase.objT08 = new T08Process(_dbh, vBase, _sConfig);
                vBase.objT08.Fill_T08(vd.RKACCT08);
            }
            if (vBase.Z01 != null)
            {
                DataRow zRow = vBase.Z01.NewRow();
                string GUIDValue = vBase.GenRandomNo();
                zRow["ZM01F01"] = GUIDValue;
                zRow["ZM01F02"] = GUIDValue;
                zRow["ZM01F06"] = vd.OPR;
                zRow["ZM01F08"] = vd.RKACCT41["FIELD99"];
                vBase.Z01.Rows.Add(zRow);
            }            
            DataRow TableRow = vBase.T49.NewRow();
            TableRow["T49F02C"] = vd.RKACCT49;
            vBase.T49.Rows.Add(TableRow);
            vBase.PreSave();
            if (vd.OPR == ActionType.E.ToString())
            {
                // For an edit, the existing voucher is deleted here, after PreSave and before the
                // new rows are validated and saved.
                vBase.Delete();
            }
            vBase.VouValid();
            vBase.Save();

            if (vd.OPR == ActionType.A.ToString())
            {
                // Only adds advance the stored last number, using the prefix and sufix that
                // GetVouNo supplied.
                vBase.UpdateLastInsertedId(ref prefix, ref sufix, vouType);
                vBase.InsertReflactEffectRequest("SOHandler");
            }
            vBase.InsertZ01RecNo(false);
            //Reset_Vbase
            vBase.ResetVoubase();
        }

        
        /// <summary>
        /// Returns true when the query finds a non-blank FIELD14 in an RKACCT02 row whose first 12
        /// characters equal the voucher code. Save treats that as an invoice made from the order.
        /// </summary>
        public bool IsInvoiceGenerated(string _VoucherCode)
        {
            bool blnRetval = false;
            string sqlQry = string.Format("SELECT FIELD14 FROM YR{0}//RKACCT02 WHERE SUBSTR(FIELD14,1,12) = '{1}'", _sConfig.CurrentYear, _VoucherCode);
            if (_dbh.conManager.GetValue(sqlQry).Trim() != "")
            {
                blnRetval = true;
            }
            return blnRetval;
        }        
    }
}
