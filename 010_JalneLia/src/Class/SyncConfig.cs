namespace JalneLia.Class
{
    /// <summary>
    /// 007's sync configuration (AxMRDLLST91.MApp.SyncConfig) with the company setup and the
    /// packet structure that this DLL loads into it.
    /// </summary>
    public class SyncConfig : AxMRDLLST91.MApp.SyncConfig
    {
        public CompanySetup _mSetup;
        public MDataStructure _mStruct;
    }
}
