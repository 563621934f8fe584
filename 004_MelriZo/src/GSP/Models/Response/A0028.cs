/*
 * Reply wrapper with an untyped result that handlers parse a second time; info holds coded entries
 * whose Desc lists are appended to the message.
 */
using System.Collections.Generic;

namespace MelriZo.GSP.Models.Response
{
    class A0028: CommonResponse
    {
        public object result { get; set; }
        public List<ErrorInfo> info { get; set; }
    }
    public class ErrorInfo
    {
        public string InfCd { get; set; }
        public List<ErrorDetailInfo> Desc { get; set; }
    }
    public class ErrorDetailInfo
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
