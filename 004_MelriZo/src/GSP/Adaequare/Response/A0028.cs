/*
 * Reply wrapper whose result stays an untyped object, so handlers can re-parse it into different
 * shapes; info lists codes, each with a Desc list of error code and message pairs.
 */
using System.Collections.Generic;

namespace MelriZo.GSP.Adaequare.Response
{
    class A0028 : CommonResponse
    {
        public object result { get; set; }
        public List<AdqErrorInfo> info { get; set; }
    }
    public class AdqErrorInfo
    {
        public string InfCd { get; set; }
        public List<AdqErrorDetailInfo> Desc { get; set; }
    }
    public class AdqErrorDetailInfo
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
