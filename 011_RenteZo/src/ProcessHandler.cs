using RenteZo.ModelClass;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace RenteZo
{
    /// <summary>
    /// Saves one version of a voucher: reads the voucher from the year tables, builds the
    /// VoucherModel snapshot and appends it to RKACCT64 with the next version number.
    /// </summary>
    public class ProcessHandler
    {
        private Parameters objParameters;

        public ProcessHandler(Parameters objParameters)
        {
            this.objParameters = objParameters;
        }

        public bool Process()
        {
            try
            {
                DbHandler objDb = new DbHandler(objParameters.YearPath);
                VoucherModel objVoucher = new VoucherModel();
                objVoucher.userName = objParameters.UserName;
                objVoucher.systemName = Environment.MachineName;
                objVoucher.logDateTime = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                objVoucher.voucherId = objParameters.VoucherCode;
                objVoucher.action = GetActionName(objParameters.Action);
                objVoucher.vouDescription = objParameters.VoucherDescription;
                objVoucher.vouSource = objParameters.SourceOfVoucher;
                objVoucher.voucherdet = GetVoucherDetails(objDb);
                if (objVoucher.voucherdet == null)
                {
                    GlobalClass.WriteLog("Voucher Not Found : " + objParameters.VoucherCode, LogType.Error);
                    return false;
                }

                int version = Convert.ToInt32(GetValue(objDb.GetData("SELECT MAX(T64F03) AS maxver FROM RKACCT64 WHERE T64F01 = ?", objParameters.VoucherCode), "maxver", 0m)) + 1;

                objDb._params.Add("T64F01", objParameters.VoucherCode);
                objDb._params.Add("T64F02", objVoucher.action.Substring(0, 1));
                objDb._params.Add("T64F03", version);
                objDb._params.Add("T64F05", GlobalClass.ConvertDataToJson(objVoucher));
                objDb._params.Add("T64F06", objParameters.SourceOfVoucher ?? "");
                return objDb.ExecuteQueryWithParameters("RKACCT64") > 0;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
                return false;
            }
        }

        /// <summary>
        /// The host passes A/E/D (or Inserted/Updated/Deleted); the report reads ADD, DELETE and
        /// anything else as an edit.
        /// </summary>
        private string GetActionName(string action)
        {
            switch (action.Trim().Substring(0, 1).ToUpper())
            {
                case "A":
                case "I":
                    return "ADD";
                case "D":
                    return "DELETE";
                default:
                    return "EDIT";
            }
        }

        private VoucherDetails GetVoucherDetails(DbHandler objDb)
        {
            DataTable t41 = objDb.GetData(@"SELECT t41.FIELD02 as Vdate, t41.FIELD06 as Amount, t41.FIELD98 as SubVType,
                                                   t41.FIELD12 as InvNo, t41.FIELD10 as SupplierInvNo, t41.FIELD11 as SupplierInvDate,
                                                   t52.T52F06 as InvType, t52.T52F11 as PlaceOfSupply, t53.T53F11 as ReasonCode,
                                                   t41.FIELD16 as CashDebit, t52.T52F13 as AssessableAmt, t52.T52F39 as CessAmt, t52.T52F46 as GstType,
                                                   m01.FIELD02 as PartyName, m01.M01F14 as PartyRegType, m01.M01F05 as PartyGSTIN, m01.FIELD34 as PartyPanNo, m01.FIELD51 as PartyState
                                            FROM RKACCT41 t41
                                            LEFT JOIN RKACCT52 t52 ON t41.FIELD01 = t52.T52F01 AND t52.T52F03='1'
                                            LEFT JOIN RKACCT53 t53 ON t41.FIELD01 = t53.T53F01
                                            LEFT JOIN RKACCM01 m01 ON m01.FIELD01 = t41.FIELD04
                                            WHERE t41.FIELD01 = ?", objParameters.VoucherCode);
            if (t41.Rows.Count == 0)
                return null;
            DataRow dr41 = t41.Rows[0];

            VoucherDetails objDet = new VoucherDetails();
            objDet.vouNo = dr41["InvNo"].ConvertToString();
            objDet.vouDate = dr41["Vdate"].FormatDateString();
            objDet.bill_Doc_No = dr41["SupplierInvNo"].ConvertToString();
            objDet.bill_Doc_Date = dr41["SupplierInvDate"].FormatDateString();
            objDet.billAmt = Convert.ToDecimal(GetValue(t41, "Amount", 0m));
            objDet.subVouType = dr41["SubVType"].ConvertToString();
            if (objDet.subVouType == "")
                objDet.subVouType = objParameters.ExpenseVoucherType ?? "";
            objDet.invType = dr41["InvType"].ConvertToString();
            objDet.invTypeNm = objDet.invType;
            objDet.cndn_effect = dr41["ReasonCode"].ConvertToString();
            objDet.cash_debit = dr41["CashDebit"].ConvertToString();
            objDet.gsttype = dr41["GstType"].ConvertToString();
            objDet.accessibleAmt = Convert.ToDecimal(GetValue(t41, "AssessableAmt", 0m));
            objDet.cessPerAmt = Convert.ToDecimal(GetValue(t41, "CessAmt", 0m));
            GlobalClass.FillState();
            objDet.stCode = GlobalClass.GetStateCode(dr41["PlaceOfSupply"].ConvertToString());
            objDet.stName = GlobalClass.GetStateName(dr41["PlaceOfSupply"].ConvertToString());

            if (File.Exists(Path.Combine(objParameters.YearPath, "rkacct56.dbf")))
            {
                DataTable t56 = objDb.GetData("SELECT T56F02 as OrgDate, T56F03 as OrgInvNo FROM RKACCT56 WHERE T56F01 = ?", objParameters.VoucherCode);
                if (t56.Rows.Count > 0)
                {
                    objDet.originalInvDate = t56.Rows[0]["OrgDate"].FormatDateString();
                    objDet.originalBillNo = t56.Rows[0]["OrgInvNo"].ConvertToString();
                }
            }

            // The voucher's party account (FIELD04); a cash voucher's party written in RKACCT08
            // takes its place.
            objDet.acctd = new PartyDetails();
            objDet.acctd.accName = dr41["PartyName"].ConvertToString();
            objDet.acctd.pan = dr41["PartyPanNo"].ConvertToString();
            objDet.acctd.gstin = dr41["PartyGSTIN"].ConvertToString();
            objDet.acctd.state = GlobalClass.GetStateName(dr41["PartyState"].ConvertToString());
            objDet.acctd.regType = dr41["PartyRegType"].ConvertToString();
            if (File.Exists(Path.Combine(objParameters.YearPath, "rkacct08.dbf")))
            {
                DataTable t08 = objDb.GetData("SELECT FIELD02 as PartyName, T08F12 as PartyPanNo, T08F13 as PartyGSTIN, T08F15 as PartyStateName, T08F17 as PartyRegType FROM RKACCT08 WHERE FIELD01 = ?", objParameters.VoucherCode);
                if (t08.Rows.Count > 0)
                {
                    objDet.acctd.accName = t08.Rows[0]["PartyName"].ConvertToString();
                    objDet.acctd.pan = t08.Rows[0]["PartyPanNo"].ConvertToString();
                    objDet.acctd.gstin = t08.Rows[0]["PartyGSTIN"].ConvertToString();
                    objDet.acctd.state = t08.Rows[0]["PartyStateName"].ConvertToString();
                    objDet.acctd.regType = t08.Rows[0]["PartyRegType"].ConvertToString();
                }
            }

            objDet.vouaccdet = new List<AccountDetails>();
            // The layouts count and filter these lists without null checks.
            objDet.expd = new List<ExpenseDetails>();
            objDet.commdet = new List<CommodityDetails>();
            objDet.gstUtilization = new List<Utilization>();
            DataTable t01 = objDb.GetData(@"SELECT t01.FIELD02 as Date, t01.FIELD05 as Amount, t01.FIELD06 as CrDr, m01.FIELD02 as LedgerName,
                                                   m01.FIELD07 as AcctType, m01.FIELD22 as TaxType
                                            FROM RKACCT01 t01
                                            LEFT JOIN RKACCM01 m01 ON m01.FIELD01 = t01.FIELD03
                                            WHERE t01.FIELD01 = ? ORDER BY t01.FIELD09", objParameters.VoucherCode);
            foreach (DataRow dr in t01.Rows)
            {
                AccountDetails objAcc = new AccountDetails();
                objAcc.accName = dr["LedgerName"].ConvertToString();
                objAcc.accAmt = Convert.ToDecimal(GetValue(dr, "Amount", 0m));
                objAcc.crdr = dr["CrDr"].ConvertToString() == "C" ? "Cr" : "Db";
                objAcc.date = dr["Date"].FormatDateString();
                objDet.vouaccdet.Add(objAcc);
                // A tax ledger (type TX) is one GST head by its tax type: 1 CGST, 2 SGST, 3 IGST, 4 cess.
                string taxName = dr["AcctType"].ConvertToString() == "TX" ? GetTaxName(dr["TaxType"].ConvertToString()) : "";
                if (taxName != "")
                    objDet.expd.Add(new ExpenseDetails { expId = "GAS0000" + dr["TaxType"].ConvertToString(), expName = taxName, expAcc = objAcc.accName, expAmt = objAcc.accAmt });
            }
            objDet.cgstAmt = objDet.expd.Where(x => x.expId == "GAS00001").Sum(x => x.expAmt);
            objDet.sgstAmt = objDet.expd.Where(x => x.expId == "GAS00002").Sum(x => x.expAmt);
            objDet.igstAmt = objDet.expd.Where(x => x.expId == "GAS00003").Sum(x => x.expAmt);
            // The bill holds its tax lines: before GST is the bill less them.
            objDet.afterGstAmt = objDet.billAmt;
            objDet.beforeGstAmt = objDet.billAmt - objDet.expd.Sum(x => x.expAmt);

            DataTable t52 = objDb.GetData(@"SELECT t52.T52F09 as Eno, t52.T52F07 as CommType, t52.T52F08 as HSNCode, t52.T52F13 as AssessableAmt,
                                                   t52.T52F14 as SgstPer, t52.T52F15 as SgstAmt, t52.T52F16 as CgstPer, t52.T52F17 as CgstAmt,
                                                   t52.T52F18 as IgstPer, t52.T52F19 as IgstAmt, t52.T52F38 as CessPer, t52.T52F39 as CessAmt,
                                                   m14.M14F02 as CommName, m13.M13F02 as SlabName, m01.FIELD02 as LedgerName
                                            FROM RKACCT52 t52
                                            LEFT JOIN RKACCM14 m14 ON m14.M14F01 = t52.T52F31
                                            LEFT JOIN RKACCM13 m13 ON m13.M13F01 = t52.T52F10
                                            LEFT JOIN RKACCM01 m01 ON m01.FIELD01 = t52.T52F21
                                            WHERE t52.T52F01 = ? AND t52.T52F03 = ? ORDER BY t52.T52F09", objParameters.VoucherCode, "2");
            Dictionary<string, CommodityDetails> gstLines = new Dictionary<string, CommodityDetails>();
            foreach (DataRow dr in t52.Rows)
            {
                CommodityDetails objComm = new CommodityDetails();
                objComm.spAccName = dr["LedgerName"].ConvertToString();
                objComm.commName = dr["CommName"].ConvertToString();
                objComm.commType = dr["CommType"].ConvertToString();
                objComm.hsnCode = dr["HSNCode"].ConvertToString();
                objComm.gstSlab = dr["SlabName"].ConvertToString();
                objComm.accessibleAmt = Convert.ToDecimal(GetValue(dr, "AssessableAmt", 0m));
                objComm.cgstExpAcc = GetTaxAccount(objDet, "GAS00001");
                objComm.cgstExpPer = Convert.ToDecimal(GetValue(dr, "CgstPer", 0m));
                objComm.cgstExpAmt = Convert.ToDecimal(GetValue(dr, "CgstAmt", 0m));
                objComm.sgstExpAcc = GetTaxAccount(objDet, "GAS00002");
                objComm.sgstExpPer = Convert.ToDecimal(GetValue(dr, "SgstPer", 0m));
                objComm.sgstExpAmt = Convert.ToDecimal(GetValue(dr, "SgstAmt", 0m));
                objComm.igstExpAcc = GetTaxAccount(objDet, "GAS00003");
                objComm.igstExpPer = Convert.ToDecimal(GetValue(dr, "IgstPer", 0m));
                objComm.igstExpAmt = Convert.ToDecimal(GetValue(dr, "IgstAmt", 0m));
                objComm.cessExpAcc = GetTaxAccount(objDet, "GAS00004");
                objComm.cessExpPer = Convert.ToDecimal(GetValue(dr, "CessPer", 0m));
                objComm.cessExpAmt = Convert.ToDecimal(GetValue(dr, "CessAmt", 0m));
                objComm.originalInvDate = objDet.originalInvDate;
                objComm.originalBillNo = objDet.originalBillNo;
                objDet.commdet.Add(objComm);
                gstLines[dr["Eno"].ConvertToString()] = objComm;
            }
            // A reverse-charge cash/bank entry carries its one commodity line.
            if (objDet.commdet.Count > 0)
            {
                objDet.rcmCommName = objDet.commdet[0].commName;
                objDet.rcmHsnCode = objDet.commdet[0].hsnCode;
                objDet.rcmSlabName = objDet.commdet[0].gstSlab;
                objDet.rcmCommType = objDet.commdet[0].commType;
            }

            objDet.items = new List<ItemDetails>();
            DataTable t02 = objDb.GetData(@"SELECT t02.FIELD09 as Eno, m21.FIELD02 as ItemName, m21.M21F28 as UnitName, m14.M14F02 as CommName,
                                                   m14.M14F04 as HSNCode, m14.M14F03 as TypeOfSupply, t02.Field05 as CrDr,
                                                   t02.FIELD06 as ActualQty, t02.FIELD07 as Rate, t02.FIELD08 as Amount, m01.FIELD02 as LedgerName
                                            FROM RKACCT02 t02
                                            LEFT JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01
                                            LEFT JOIN RKACCM14 m14 ON m14.M14F01 = m21.M21F27
                                            LEFT JOIN RKACCM01 m01 ON t02.FIELD16 = m01.FIELD01
                                            WHERE t02.FIELD01 = ? ORDER BY t02.FIELD09", objParameters.VoucherCode);
            foreach (DataRow dr in t02.Rows)
            {
                ItemDetails objItem = new ItemDetails();
                objItem.entryNo = dr["Eno"].ConvertToString();
                objItem.prodName = dr["ItemName"].ConvertToString();
                objItem.prodGSTUnit = dr["UnitName"].ConvertToString();
                objItem.gstCommodity = dr["CommName"].ConvertToString();
                objItem.hsn = dr["HSNCode"].ConvertToString();
                objItem.prodType = dr["TypeOfSupply"].ConvertToString();
                objItem.flagRI = dr["CrDr"].ConvertToString();
                objItem.qty1 = Convert.ToDecimal(GetValue(dr, "ActualQty", 0m));
                objItem.rate = Convert.ToDecimal(GetValue(dr, "Rate", 0m));
                objItem.itemAmt = Convert.ToDecimal(GetValue(dr, "Amount", 0m));
                objItem.saleAccount = dr["LedgerName"].ConvertToString();
                objItem.iexpd = new List<ExpenseDetails>();
                // The item's GST line is the RKACCT52 line of the same entry number.
                CommodityDetails objGst;
                if (gstLines.TryGetValue(objItem.entryNo, out objGst))
                {
                    objItem.gstSlab = objGst.gstSlab;
                    objItem.accessibleAmt = objGst.accessibleAmt;
                    objItem.cgstPer = objGst.cgstExpPer;
                    objItem.cgstAmt = objGst.cgstExpAmt;
                    objItem.sgstPer = objGst.sgstExpPer;
                    objItem.sgstAmt = objGst.sgstExpAmt;
                    objItem.igstPer = objGst.igstExpPer;
                    objItem.igstAmt = objGst.igstExpAmt;
                    objItem.cessPer = objGst.cessExpPer;
                    objItem.cessPerAmt = objGst.cessExpAmt;
                    objItem.beforeGstAmt = objItem.accessibleAmt;
                    objItem.afterGstAmt = objItem.accessibleAmt + objItem.cgstAmt + objItem.sgstAmt + objItem.igstAmt + objItem.cessPerAmt;
                }
                objDet.items.Add(objItem);
            }
            return objDet;
        }

        private string GetTaxName(string taxType)
        {
            switch (taxType)
            {
                case "1":
                    return "CGST";
                case "2":
                    return "SGST/UTGST";
                case "3":
                    return "IGST";
                case "4":
                    return "Cess";
                default:
                    return "";
            }
        }

        private string GetTaxAccount(VoucherDetails objDet, string expId)
        {
            return objDet.expd.Where(x => x.expId == expId).Select(x => x.expAcc).FirstOrDefault();
        }

        private object GetValue(DataTable dt, string column, object defaultValue)
        {
            return dt.Rows.Count == 0 ? defaultValue : GetValue(dt.Rows[0], column, defaultValue);
        }

        private object GetValue(DataRow dr, string column, object defaultValue)
        {
            return dr[column] == DBNull.Value ? defaultValue : dr[column];
        }
    }
}
