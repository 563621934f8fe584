namespace AxMRDLLST91.Class
{
    // What travels, as JSON, between SignalRHandler and the hub.
    public class TransferDataModel
    {
        public string ClientID { get; set; }
        public string AppID { get; set; }
        public string Data { get; set; }
        public bool IsSuccess { get; set; }
    }
}
