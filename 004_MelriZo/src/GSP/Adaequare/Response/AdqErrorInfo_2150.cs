/*
 * Error reply data holding an info code and acknowledgement number, acknowledgement date and IRN
 * details.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    public class AdqErrorInfo_2150
    {
        public string InfCd { get; set; }
        public AdqErrorInfo_2150_Desc Desc { get; set; }
    }

    public class AdqErrorInfo_2150_Desc
    {
        public long AckNo { get; set; }
        public string AckDt { get; set; }
        public string Irn { get; set; }
    }
}
