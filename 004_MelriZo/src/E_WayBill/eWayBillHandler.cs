using BelneBex.EWAYBILL;
using MelriZo.Class;
using MelriZo.GSP.Models.EwayBill;
using MelriZo.GSP.Models.Response;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace MelriZo.E_WayBill
{
    /// <summary>
    /// Which reply UpdateDetailsInMiracle and SaveResponse are given.
    /// </summary>
    public enum EWResType
    {
        Generate,
        Refresh,
        UpdtVehicle
    }

    /// <summary>
    /// The e-way bill side of the gateway calls: reads the vouchers the host prepared in EWAYBILL
    /// (dbPath) into e-way bill bodies, one per voucher (UNIQUEID), and writes the gateway's reply
    /// back to the voucher's RKACCT61 row in the year folder (T61F11 number, T61F14 date, T61F15
    /// valid upto).
    /// </summary>
    public class eWayBillHandler
    {
        private string _yrPath, _requestId, _dbPath, _gstin;

        /// <summary>
        /// The voucher UpdateDetailsInMiracle writes to (RKACCT61.T61F01).
        /// </summary>
        public string VouCode { get; set; }

        public eWayBillHandler(string vouCode, string yrPath, string requestId, string dbPath, string gstin)
        {
            VouCode = vouCode;
            _yrPath = yrPath;
            _requestId = requestId;
            _dbPath = dbPath;
            _gstin = gstin;
        }

        public DataTable LoadMiracleData()
        {
            BelneBex.Class.DbHandler dbH = new BelneBex.Class.DbHandler(_dbPath, "");
            try
            {
                return dbH.isConnected ? dbH.LoadMiracleDataEWAYBILL() : null;
            }
            finally
            {
                if (dbH.conManager != null) dbH.conManager.Close();
            }
        }

        /// <summary>
        /// One e-way bill per voucher; the checks of the export leave their messages in
        /// BelneBex.MR.errorValidation for DisplayError. Null when there is no voucher.
        /// </summary>
        public List<MultiEwayBill> GenerateData(DataTable dtDBF)
        {
            ModelEWayBill model = new EWayBillHandler(_dbPath).GenerateDataForJsonExport(dtDBF);
            if (model == null) return null;
            List<string> vouchers = dtDBF.AsEnumerable().Select(r => r.Field<string>("UNIQUEID")).Distinct().ToList();
            return model.billLists.Select((b, i) => new MultiEwayBill() { voucherCode = vouchers[i], ewaybillData = b }).ToList();
        }

        public void SaveResponse(string json, EWResType resType)
        {
            GlobalClass.SavePayloadToFile(VouCode + "_" + resType + "_" + _requestId + ".json", json, GlobalClass.SaveDirectory.ADQ_Upload_Response);
        }

        public void UpdateDetailsInMiracle(EWResType resType, object response)
        {
            UpdateDetailsInMiracle(resType, response, false);
        }

        /// <summary>
        /// fromPortal: the reply was read from the portal's page (GT95) rather than the gateway; its
        /// dates are read the same way.
        /// </summary>
        public void UpdateDetailsInMiracle(EWResType resType, object response, bool fromPortal)
        {
            DbHandler dbh = new DbHandler(_yrPath, "");
            try
            {
                switch (resType)
                {
                    case EWResType.Generate:
                        A0001_RESP gen = (A0001_RESP)response;
                        dbh.conManager.CreateParameters(4);
                        dbh.conManager.AddParameter(0, "T61F11", gen.ewayBillNo.ToString());
                        dbh.conManager.AddParameter(1, "T61F14", ToDate(gen.ewayBillDate));
                        dbh.conManager.AddParameter(2, "T61F15", ToDate(gen.validUpto));
                        dbh.conManager.AddParameter(3, "T61F01", VouCode);
                        dbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKACCT61 SET T61F11=?,T61F14=?,T61F15=? WHERE T61F01=?");
                        break;
                    case EWResType.Refresh:
                        A0009_RESP det = (A0009_RESP)response;
                        dbh.conManager.CreateParameters(3);
                        dbh.conManager.AddParameter(0, "T61F11", det.EwbNo.ToString());
                        dbh.conManager.AddParameter(1, "T61F15", ToDate(det.ValidUpto));
                        dbh.conManager.AddParameter(2, "T61F01", VouCode);
                        dbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKACCT61 SET T61F11=?,T61F15=? WHERE T61F01=?");
                        break;
                    case EWResType.UpdtVehicle:
                        A0002_RESP veh = (A0002_RESP)response;
                        dbh.conManager.CreateParameters(2);
                        dbh.conManager.AddParameter(0, "T61F15", ToDate(veh.validUpto));
                        dbh.conManager.AddParameter(1, "T61F01", VouCode);
                        dbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKACCT61 SET T61F15=? WHERE T61F01=?");
                        break;
                }
            }
            finally
            {
                if (dbh.conManager != null) dbh.conManager.Close();
            }
        }

        /// <summary>
        /// "dd/MM/yyyy hh:mm:ss tt" as the gateway sends it; an empty or other text is the empty
        /// date 1899-12-30.
        /// </summary>
        private static DateTime ToDate(string text)
        {
            DateTime dt;
            if (DateTime.TryParseExact((text ?? "").Trim(), new[] { "dd/MM/yyyy hh:mm:ss tt", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy hh:mm tt", "dd/MM/yyyy" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt))
                return dt;
            return new DateTime(1899, 12, 30);
        }
    }
}
