using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BelneBex.Class;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelneBex.eInvoice
{
    /// <summary>
    /// e-Invoice of the company's vouchers (dbPath, see DbHandler.eInvoice.cs for the tables): the IRP
    /// JSON of one voucher or of every voucher the host listed in TempDbfPath (its t02_&lt;voucher&gt;
    /// tables, T02F01), and the IRP's response written back to the voucher's RKACCT61 row.
    /// </summary>
    public class eInvoiceHandler
    {
        public string Gstin { get; set; }
        public string LegalName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Location { get; set; }
        public string State { get; set; }
        public int PinCode { get; set; }
        public decimal Discount { get; set; }
        public decimal OthCharg { get; set; }
        public decimal RndOffAmt { get; set; }
        public string TempDbfPath { get; set; }
        public bool isCNDNWoStk { get; set; }
        public string M70F01 { get; set; }
        public string dispatchStCd { get; set; }
        public bool eWayBillRequired { get; set; }
        public bool isGarment { get; set; }
        public string docNo { get; set; }
        public string cVoucherNo { get; set; }
        public DateTime dVoucherDt { get; set; }
        private string _dbPath = "";

        public eInvoiceHandler(string dbPath)
        {
            _dbPath = dbPath;
        }

        private DbHandler Connect()
        {
            DbHandler dbH = new DbHandler(_dbPath, "");
            if (!dbH.isConnected)
                throw new Exception("VFPOLEDB Connection Problem!");
            return dbH;
        }

        /// <summary>
        /// Writes the voucher's e-invoice JSON (type 1). The checks' messages go to
        /// MR.errorValidation and stop the export.
        /// </summary>
        public bool ExportMiracleData(string expPath, int expType, string vouCode)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                eInvoiceA inv = GenerateData(vouCode);
                MR.errorValidation = ValidateData(inv);
                if (MR.errorValidation.Length > 0 || expType != 1)
                    return false;
                return new eInvoiceExportManager().Json_Export(new[] { inv }, expPath);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// One JSON of every voucher listed in TempDbfPath; a voucher's failed checks are listed as
        /// "docno : message" and stop the export.
        /// </summary>
        public bool ExportMultipleMiracleData(string expPath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                List<string> vouchers = new List<string>();
                DbHandler tmp = new DbHandler(TempDbfPath, "");
                foreach (string dbf in Directory.GetFiles(TempDbfPath).OrderBy(f => f).Where(f => Path.GetFileName(f).StartsWith("t02_", StringComparison.OrdinalIgnoreCase)
                    && Path.GetExtension(f).Equals(".dbf", StringComparison.OrdinalIgnoreCase)))
                {
                    DataTable t02 = new DataTable();
                    tmp.conManager.GetData("SELECT T02F01 FROM " + Path.GetFileNameWithoutExtension(dbf), ref t02);
                    vouchers.AddRange(t02.AsEnumerable().Select(r => r[0].ConvertToString().Trim()).Where(v => v != "" && !vouchers.Contains(v)));
                }
                List<eInvoiceA> invoices = new List<eInvoiceA>();
                List<string> errors = new List<string>();
                foreach (string vouCode in vouchers)
                {
                    eInvoiceA inv = GenerateData(vouCode);
                    errors.AddRange(ValidateData(inv).Select(e => (inv.DocDtls == null ? vouCode : inv.DocDtls.No) + " : " + e));
                    invoices.Add(inv);
                }
                MR.errorValidation = errors.ToArray();
                if (errors.Count > 0 || invoices.Count == 0)
                    return false;
                return new eInvoiceExportManager().Json_Export(invoices.ToArray(), expPath);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// The voucher as an IRP invoice: the company as seller, the voucher's party as buyer, its
        /// item lines with their GST, and the transport when an e-way bill is required. A missing
        /// voucher gives an invoice without document details.
        /// </summary>
        public eInvoiceA GenerateData(string vouCode)
        {
            eInvoiceA inv = new eInvoiceA();
            DbHandler dbH = Connect();
            DataTable vou = dbH.LoadeInvoiceVoucher(vouCode);
            DataTable items = dbH.LoadeInvoiceItems(vouCode);
            inv.SellerDtls = new Sellerdtls { Gstin = Gstin, LglNm = LegalName, Addr1 = Address1, Addr2 = Address2, Loc = Location, Pin = PinCode, Stcd = Utilities.GetStateCode(State) };
            if (vou.Rows.Count == 0)
                return inv;
            DataRow v = vou.Rows[0];
            string subType = v["SUBTYPE"].ConvertToString().Trim();
            dVoucherDt = Convert.ToDateTime(v["VOUDATE"]);
            cVoucherNo = docNo = MR.eInvDocNo = v["INVNO"].ConvertToString().Trim();
            inv.TranDtls = new Trandtls { TaxSch = "GST", SupTyp = "B2B", RegRev = items.AsEnumerable().Any(r => r["RCM"].ConvertToString() == "R") ? "Y" : "N" };
            inv.DocDtls = new Docdtls { Typ = subType == "SR" ? "CRN" : subType == "PR" ? "DBN" : "INV", No = docNo, Dt = dVoucherDt.ToString("dd/MM/yyyy") };
            int pin;
            int.TryParse(v["PINCODE"].ConvertToString().Trim(), out pin);
            inv.BuyerDtls = new Buyerdtls
            {
                Gstin = v["GSTIN"].ConvertToString().Trim(), LglNm = v["PARTYNAME"].ConvertToString().Trim(), Addr1 = v["ADDR1"].ConvertToString().Trim(),
                Addr2 = v["ADDR2"].ConvertToString().Trim(), Loc = v["CITY"].ConvertToString().Trim(), Pin = pin, Stcd = v["STATECODE"].ConvertToString().Trim(),
                Ph = v["PHONE"].ConvertToString().Trim(), Em = v["EMAIL"].ConvertToString().Trim(),
                Pos = items.Rows.Count > 0 ? Utilities.GetStateCode(items.Rows[0]["POS"].ConvertToString().Trim()) : v["STATECODE"].ConvertToString().Trim()
            };
            inv.ItemList = items.AsEnumerable().Select((r, i) => new Itemlist
            {
                SlNo = (i + 1).ToString(), PrdDesc = r["PRDNAME"].ConvertToString().Trim(), HsnCd = r["HSNCODE"].ConvertToString().Trim(),
                IsServc = r["HSNCODE"].ConvertToString().Trim().StartsWith("99") ? "Y" : "N", Qty = r["QTY"].ConvertToDecimal(),
                Unit = r["UNIT"].ConvertToString().Trim(), UnitPrice = r["RATE"].ConvertToDecimal(), TotAmt = r["AMOUNT"].ConvertToDecimal(),
                AssAmt = r["TAXABLE"].ConvertToDecimal(), GstRt = r["GSTRATE"].ConvertToDecimal(), IgstAmt = r["IGST"].ConvertToDecimal(),
                CgstAmt = r["CGST"].ConvertToDecimal(), SgstAmt = r["SGST"].ConvertToDecimal(), CesAmt = r["CESS"].ConvertToDecimal(),
                TotItemVal = r["TAXABLE"].ConvertToDecimal() + r["IGST"].ConvertToDecimal() + r["CGST"].ConvertToDecimal() + r["SGST"].ConvertToDecimal() + r["CESS"].ConvertToDecimal()
            }).ToArray();
            inv.ValDtls = new Valdtls
            {
                AssVal = inv.ItemList.Sum(i => i.AssAmt), IgstVal = inv.ItemList.Sum(i => i.IgstAmt), CgstVal = inv.ItemList.Sum(i => i.CgstAmt),
                SgstVal = inv.ItemList.Sum(i => i.SgstAmt), CesVal = inv.ItemList.Sum(i => i.CesAmt), Discount = Discount, OthChrg = OthCharg, RndOffAmt = RndOffAmt,
                TotInvVal = inv.ItemList.Sum(i => i.TotItemVal) - Discount + OthCharg + RndOffAmt
            };
            if (eWayBillRequired)
            {
                EwbdtlsIRN ewb = GetEwayBillDetailsIRN(vouCode, dispatchStCd);
                inv.EwbDtls = new Ewbdtls { TransId = ewb.TransId, TransName = ewb.TransName, TransMode = ewb.TransMode, Distance = ewb.Distance, TransDocNo = ewb.TransDocNo, TransDocDt = ewb.TransDocDt, VehNo = ewb.VehNo, VehType = ewb.VehType };
            }
            return inv;
        }

        /// <summary>
        /// The messages of an invoice the IRP would refuse: GSTINs, pin codes, the document, and
        /// each item's HSN code.
        /// </summary>
        public string[] ValidateData(eInvoiceA inv)
        {
            List<string> errors = new List<string>();
            if (inv.DocDtls == null)
                return new[] { "Voucher not found." };
            if (string.IsNullOrWhiteSpace(inv.DocDtls.No) || inv.DocDtls.No.Length > 16)
                errors.Add("Document number must be of 1 to 16 characters.");
            if (!Utilities.validGSTIN(inv.SellerDtls.Gstin ?? ""))
                errors.Add("Invalid seller GSTIN " + inv.SellerDtls.Gstin + ".");
            if (!Utilities.validGSTIN(inv.BuyerDtls.Gstin ?? ""))
                errors.Add("Invalid buyer GSTIN " + inv.BuyerDtls.Gstin + " of " + inv.BuyerDtls.LglNm + ".");
            if (inv.SellerDtls.Pin.ToString().Length != 6)
                errors.Add("Enter valid pin code " + inv.SellerDtls.Pin + " in Company Details.");
            if (inv.BuyerDtls.Pin.ToString().Length != 6)
                errors.Add("Enter valid pin code " + inv.BuyerDtls.Pin + " in Party Account.");
            if (inv.ItemList == null || inv.ItemList.Length == 0)
                errors.Add("At least one item is required.");
            else
                foreach (Itemlist item in inv.ItemList.Where(i => i.HsnCd.Length < 4 || i.HsnCd.Length > 8 || !i.HsnCd.All(char.IsDigit)))
                    errors.Add("Enter valid HSN code " + item.HsnCd + " of " + item.PrdDesc + ".");
            return errors.ToArray();
        }

        /// <summary>
        /// The IRP's response file (one response or a list of them): each signed QR code names the
        /// document, whose voucher gets its IRN, acknowledgement, QR code and e-way bill.
        /// </summary>
        public bool ImporteInvoiceResponse(string filePath)
        {
            try
            {
                JToken json = JToken.Parse(File.ReadAllText(filePath));
                bool imported = false;
                foreach (JObject res in json is JArray ? json.Children<JObject>().ToArray() : new[] { (JObject)json })
                {
                    string qr = res.Value<string>("SignedQRCode");
                    if (string.IsNullOrEmpty(qr))
                        continue;
                    // The QR code is a signed token: header.payload.signature, the payload
                    // base64url JSON { data, iss } whose data holds the document's particulars.
                    string payload = qr.Split('.')[1].Replace('-', '+').Replace('_', '/');
                    payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                    Models.eInvoiceResponseQRDetails qrDetails = JsonConvert.DeserializeObject<Models.eInvoiceResponseQRDetails>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                    docNo = JObject.Parse(qrDetails.data).Value<string>("DocNo");
                    string vouCode = Connect().GeteInvoiceVoucherCode(docNo);
                    if (vouCode == "")
                    {
                        GlobalClass.WriteLog("No voucher of document " + docNo, GlobalClass.LogType.Error);
                        continue;
                    }
                    SaveeInvoiceResponse(null, vouCode, res.Value<string>("Irn"), res.Value<string>("AckNo"), ToDate(res.Value<string>("AckDt")),
                        res.Value<string>("Status") == "ACT" ? "A" : "C", qr, res.Value<string>("EwbNo"), ToDate(res.Value<string>("EwbDt")), ToDate(res.Value<string>("EwbValidTill")));
                    imported = true;
                }
                return imported;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return false;
            }
        }

        private static DateTime ToDate(string s)
        {
            DateTime dt;
            return DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt) ? dt : new DateTime(1899, 12, 30);
        }

        /// <summary>IRN, acknowledgement, status and QR code to the voucher, and its e-way bill when one came.</summary>
        public void SaveeInvoiceResponse(eInvoiceA inv, string vouCode, string irn, string ackNo, DateTime ackDt, string status, string signedQR,
            string ewbNo, DateTime ewbDt, DateTime ewbValidTill)
        {
            Connect().SaveeInvoiceResponse(vouCode, irn, ackNo, ackDt, status, signedQR);
            if (!string.IsNullOrWhiteSpace(ewbNo))
                SaveeWayBillResponse(ewbNo, ewbDt, ewbValidTill, vouCode);
        }

        public void SaveeWayBillResponse(string ewbNo, DateTime ewbDt, DateTime ewbValidTill, string vouCode)
        {
            Connect().SaveeWayBillResponse(ewbNo, ewbDt, ewbValidTill, vouCode);
        }

        /// <summary>
        /// The voucher's transport for an e-way bill by IRN; it also gives dVoucherDt. A blank
        /// transport document date stays blank.
        /// </summary>
        public EwbdtlsIRN GetEwayBillDetailsIRN(string vouCode, string dispatchCode)
        {
            DbHandler dbH = Connect();
            DataTable vou = dbH.LoadeInvoiceVoucher(vouCode);
            if (vou.Rows.Count > 0)
                dVoucherDt = Convert.ToDateTime(vou.Rows[0]["VOUDATE"]);
            DataTable t61 = dbH.LoadeInvoiceTransport(vouCode);
            EwbdtlsIRN ewb = new EwbdtlsIRN();
            if (t61.Rows.Count == 0)
                return ewb;
            DataRow r = t61.Rows[0];
            ewb.TransMode = r["T61F02"].ConvertToString().Trim();
            ewb.TransId = r["T61F03"].ConvertToString().Trim();
            ewb.TransName = r["T61F04"].ConvertToString().Trim();
            ewb.VehNo = r["T61F05"].ConvertToString().Trim();
            ewb.TransDocNo = r["T61F06"].ConvertToString().Trim();
            ewb.TransDocDt = r["T61F07"] is DateTime && ((DateTime)r["T61F07"]).Year > 1900 ? ((DateTime)r["T61F07"]).ToString("dd/MM/yyyy") : "";
            ewb.Distance = Convert.ToInt64(r["T61F08"].ConvertToDecimal());
            ewb.VehType = r["T61F13"].ConvertToString().Trim();
            return ewb;
        }
    }
}
