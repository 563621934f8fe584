/*
 * Response envelope for the return calls: status_cd "1" means data, hmac and rek are present to
 * unwrap, and "0" comes with an Error holding a code and a message.
 */
using MelriZo.Syderio_GSTR1;

namespace MelriZo.Syderio_GSTR1
{
    internal class SYDERIO_GSP_Response
    {        
        public string data { get; set; }
        public string hmac { get; set; }
        public string status_cd { get; set; }
        public string rek { get; set; }
        public SYDERIO_GSP_Error Error { get; set; }
    }        

    internal class SYDERIO_GSP_Error
    {
        public string message { get; set; }
        public string error_cd { get; set; }
    }
}
