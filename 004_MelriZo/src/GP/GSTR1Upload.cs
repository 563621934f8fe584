using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace MelriZo.GP
{
    /// <summary>
    /// The GST portal's replies and payloads for GSTR-1 filing, its e-invoice data and the invoice
    /// management system (IMS), as the portal DLL hands them over in JSON.
    /// </summary>
    public static class GSTR1Upload
    {
        /// <summary>
        /// A return period is MMYYYY with a month from 01 to 12. When a GSTR-1 JSON file is given,
        /// it must exist and its fp must be the same period. The reason of a refusal is left in
        /// _lastError.
        /// </summary>
        public static bool Validate_retPeriod(string _retPeriod, string _jsonPath = "")
        {
            int month, year;
            if (string.IsNullOrWhiteSpace(_retPeriod) || _retPeriod.Length != 6
                || !int.TryParse(_retPeriod.Substring(0, 2), out month) || !int.TryParse(_retPeriod.Substring(2), out year)
                || month < 1 || month > 12)
            {
                GlobalClass._lastError = "Invalid return period : " + _retPeriod + ", it should be in MMYYYY format.";
                return false;
            }

            if (!string.IsNullOrWhiteSpace(_jsonPath))
            {
                if (!File.Exists(_jsonPath))
                {
                    GlobalClass._lastError = "json file not found : " + _jsonPath;
                    return false;
                }
                string fp = (string)JObject.Parse(File.ReadAllText(_jsonPath))["fp"];
                if (fp != _retPeriod)
                {
                    GlobalClass._lastError = "Return period of json file : " + fp + " and given return period : " + _retPeriod + " should be same.";
                    return false;
                }
            }
            return true;
        }

        public class PortalError
        {
            public string errorCode { get; set; }
            public string detailMessage { get; set; }
        }

        #region Return status and offline upload

        public class ReturnStatus
        {
            public int status { get; set; }
            public ReturnStatusData data { get; set; }
        }

        public class ReturnStatusData
        {
            public List<userModel> user { get; set; }
        }

        public class userModel
        {
            public List<returnsModel> returns { get; set; }
        }

        public class returnsModel
        {
            public string return_ty { get; set; }
            public string due_dt { get; set; }
            public string status { get; set; }
        }

        public class OfflineModel
        {
            public int status { get; set; }
            public PortalError error { get; set; }
            public OfflineData data { get; set; }
        }

        public class OfflineData
        {
            public List<UploadOffline> upload { get; set; }
        }

        public class UploadOffline
        {
            public int num { get; set; }
            public string date { get; set; }
            public string time { get; set; }
            public string ref_id { get; set; }
            public string status { get; set; }
        }

        public class uploadGSTR1
        {
            public int status { get; set; }
            public ReferenceData data { get; set; }
        }

        public class ReferenceData
        {
            public string reference_id { get; set; }
        }

        public class formDtl
        {
            public int status { get; set; }
        }

        public class FileModel
        {
            public int status { get; set; }
            public FileData data { get; set; }
        }

        public class FileData
        {
            public string reference_id { get; set; }
            public string trans_id { get; set; }
        }

        public class ErrorFileModel
        {
            public int status { get; set; }
            public ErrorFileData data { get; set; }
            public PortalError error { get; set; }
        }

        public class ErrorFileData
        {
            public int status { get; set; }
            public string msg { get; set; }
            public List<string> url { get; set; }
        }

        #endregion

        #region Summary, signatory, EVC and filing

        public class SummaryFile
        {
            public int status { get; set; }
            public PortalError error { get; set; }
            public SummaryFileData data { get; set; }
        }

        public class SummaryFileData
        {
            public string gstin { get; set; }
            public string ret_period { get; set; }
            public string chksum { get; set; }
            public bool isCptyLimitExceeded { get; set; }
            public bool newSumFlag { get; set; }
            public List<Summaryfile_Sec_sum> sec_sum { get; set; }
        }

        public class SummaryFile_sub_sections
        {
            public string sec_nm { get; set; }
            public string chksum { get; set; }
            public decimal? ttl_rec { get; set; }
            public decimal? ttl_tax { get; set; }
            public decimal? ttl_igst { get; set; }
            public decimal? ttl_sgst { get; set; }
            public decimal? ttl_cgst { get; set; }
            public decimal? ttl_val { get; set; }
            public decimal? ttl_cess { get; set; }
            public decimal? act_tax { get; set; }
            public decimal? act_igst { get; set; }
            public decimal? act_sgst { get; set; }
            public decimal? act_cgst { get; set; }
            public decimal? act_val { get; set; }
            public decimal? act_cess { get; set; }
        }

        public class Summaryfile_Sec_sum : SummaryFile_sub_sections
        {
            public List<SummaryFile_sub_sections> sub_sections { get; set; }
        }

        public class SummaryFileModifed
        {
            public string rtn_prd { get; set; }
            public string rtn_typ { get; set; }
            public SummaryFileData smry { get; set; }
        }

        public class SummaryHash
        {
            public SummaryHashData data { get; set; }
        }

        public class SummaryHashData
        {
            public string hash { get; set; }
            public string data { get; set; }
        }

        public class Signatory
        {
            public SignatoryData data { get; set; }
        }

        public class SignatoryData
        {
            public List<dataSignatory2> signatories { get; set; }
        }

        public class dataSignatory2
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string pan { get; set; }
        }

        public class EVCGenOTP
        {
            public int status { get; set; }
            public string data { get; set; }
        }

        public class EVCValidate
        {
            public string fp { get; set; }
            public string otp { get; set; }
            public string hash { get; set; }
            public string rtn_typ { get; set; }
            public string data { get; set; }
            public string sid { get; set; }
        }

        public class FileGSTR1Model
        {
            public string status_cd { get; set; }
            public string message { get; set; }
            public string error_cd { get; set; }
        }

        #endregion

        #region E-invoice data of GSTR-1

        public class EInv
        {
            public int status { get; set; }
            public EInvDataModel data { get; set; }
        }

        public class EInvDataModel
        {
            public string gstin { get; set; }
            public string fp { get; set; }
            public List<EInv_Data_b2b> b2b { get; set; }
            public List<EInv_Data_cdnr> cdnr { get; set; }
            public List<EInv_Data_exp> exp { get; set; }
            public List<EInv_Data_hsn> hsn { get; set; }
        }

        public class EInv_Data_b2b
        {
            public string ctin { get; set; }
            public string trdname { get; set; }
            public List<EInv_inv> inv { get; set; }
        }

        public class EInv_inv
        {
            public string chksum { get; set; }
            public string inum { get; set; }
            public string idt { get; set; }
            public decimal val { get; set; }
            public string pos { get; set; }
            public string rchrg { get; set; }
            public string irn { get; set; }
            public string irngendate { get; set; }
            public string einvstatus { get; set; }
            public string autodft { get; set; }
            public string autodftdt { get; set; }
            public string srctyp { get; set; }
            public List<EInv_Itms> itms { get; set; }
            public List<EInv_itm_det> itm_det { get; set; }
        }

        public class EInv_Data_cdnr
        {
            public string ctin { get; set; }
            public string trdname { get; set; }
            public List<EInv_Data_cdnr_Nt> nt { get; set; }
        }

        public class EInv_Data_cdnr_Nt
        {
            public string chksum { get; set; }
            public string ntty { get; set; }
            public string nt_num { get; set; }
            public string nt_dt { get; set; }
            public decimal val { get; set; }
            public string pos { get; set; }
            public string inv_typ { get; set; }
            public string rchrg { get; set; }
            public string srctyp { get; set; }
            public string irn { get; set; }
            public string irngendate { get; set; }
            public string einvstatus { get; set; }
            public string autodft { get; set; }
            public string autodftdt { get; set; }
            public string errorMsg { get; set; }
            public List<EInv_Itms> itms { get; set; }
        }

        public class EInv_Data_exp
        {
            public string exp_typ { get; set; }
            public List<EInv_inv> inv { get; set; }
        }

        public class EInv_Data_hsn : EInv_itm_det
        {
            public int num { get; set; }
            public string hsn_sc { get; set; }
            public string desc { get; set; }
            public string uqc { get; set; }
            public decimal qty { get; set; }
        }

        /// <summary>An item (num, itm_det) as GSTR-2A's B2B item of 003.</summary>
        public class EInv_Itms : BelneBex.GSTR2.B2bItm { }

        /// <summary>Rate, taxable value and taxes of an item, as GSTR-2A's of 003.</summary>
        public class EInv_itm_det : BelneBex.GSTR2.B2bItmDet { }

        #endregion

        #region IMS

        public class IMS_GetCount
        {
            public int status { get; set; }
            public IMS_CountData data { get; set; }
        }

        public class IMS_CountData
        {
            public string tradenm { get; set; }
            public string legalnm { get; set; }
            public string gstin { get; set; }
            public IMS_AllOth all_oth { get; set; }
            public IMS_ImpGds imp_gds { get; set; }
            public IMS_InvSuppIsd inv_supp_isd { get; set; }
        }

        public class IMS_AllOth
        {
            public int ttl_cnt { get; set; }
            public SectionIMS b2b { get; set; }
            public SectionIMS b2ba { get; set; }
            public SectionIMS b2bcn { get; set; }
            public SectionIMS b2bcna { get; set; }
            public SectionIMS b2bdn { get; set; }
            public SectionIMS b2bdna { get; set; }
            public SectionIMS ecom { get; set; }
            public SectionIMS ecoma { get; set; }
        }

        public class IMS_ImpGds
        {
            public int ttl_cnt { get; set; }
            public SectionIMS impg { get; set; }
            public SectionIMS impga { get; set; }
            public SectionIMS impgsez { get; set; }
            public SectionIMS impgseza { get; set; }
        }

        public class IMS_InvSuppIsd
        {
            public int ttl_cnt { get; set; }
            public SectionIMS isd { get; set; }
            public SectionIMS isda { get; set; }
            public SectionIMS isdcn { get; set; }
            public SectionIMS isdcna { get; set; }
        }

        public class SectionIMS
        {
            public int noaction { get; set; }
            public int reject { get; set; }
            public int pending { get; set; }
            public int accept { get; set; }
        }

        public class IMS_GetStatus
        {
            public int status { get; set; }
            public IMS_StatusData data { get; set; }
        }

        public class IMS_StatusData
        {
            public string flag { get; set; }
            public string itc_prd { get; set; }
        }

        public class IMS_GetInvoices
        {
            public int status { get; set; }
            public IMS_InvoicesData data { get; set; }
        }

        public class IMS_InvoicesData
        {
            public List<IMS_Invoice> b2b { get; set; }
            public List<IMS_Invoice> b2bcn { get; set; }
            public List<IMS_Invoice> b2bdn { get; set; }
        }

        /// <summary>A document as the IMS lists it: the fields of an action's section and those below.</summary>
        public class IMS_Invoice : IMS_PayLoad_Section
        {
            public string tradenm { get; set; }
            public string ispendactblocked { get; set; }
            public string srcfilstatus { get; set; }
            public string hash { get; set; }
        }

        public class IMS_PayLoad
        {
            public string rtin { get; set; }
            public string reqtyp { get; set; }
            public invData invdata { get; set; }
        }

        public class invData
        {
            public List<IMS_PayLoad_Section> b2b { get; set; }
            public List<IMS_PayLoad_Section> b2bcn { get; set; }
            public List<IMS_PayLoad_Section> b2bdn { get; set; }
        }

        public class IMS_PayLoad_Section
        {
            public string stin { get; set; }
            public string rtnprd { get; set; }
            public string srcform { get; set; }
            public string inum { get; set; }
            public string idt { get; set; }
            public string nt_num { get; set; }
            public string nt_dt { get; set; }
            public string inv_typ { get; set; }
            public string pos { get; set; }
            public decimal val { get; set; }
            public decimal txval { get; set; }
            public decimal iamt { get; set; }
            public decimal camt { get; set; }
            public decimal samt { get; set; }
            public decimal cess { get; set; }
            public string action { get; set; }
            public string prev_status { get; set; }
        }

        public class IMS_SaveAction
        {
            public int status { get; set; }
            public ReferenceData data { get; set; }
        }

        public class IMS_SavedActionStatus
        {
            public int status { get; set; }
            public IMS_SavedStatusData data { get; set; }
        }

        public class IMS_SavedStatusData
        {
            public string status_cd { get; set; }
            public int proc_cnt { get; set; }
            public int err_cnt { get; set; }
        }

        #endregion
    }
}
