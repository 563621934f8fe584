// Stands in for AxMRDLLGT95.GstResponse, the reply of every call of the GST portal DLL.
using System.Data;

namespace AxMRDLLGT95
{
    public class GstResponse
    {
        public bool success { get; set; }
        public string Content { get; set; }
        public byte[] RawContent { get; set; }
        public DataTable TableContent { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        internal static GstResponse Ok(string content)
        {
            return new GstResponse { success = true, Content = content };
        }

        internal static GstResponse Fail(string code, string message)
        {
            return new GstResponse { success = false, ErrorCode = code, ErrorMessage = message };
        }
    }
}
