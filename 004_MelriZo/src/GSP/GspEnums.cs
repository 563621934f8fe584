namespace MelriZo.GSP
{
    /// <summary>
    /// The gateways GspHandler knows; FillGSP gives each its code.
    /// </summary>
    public enum GSP
    {
        Adaequare,
        Syderio,
        CDSL
    }

    /// <summary>
    /// The gateway services GspHandler knows; FillAPI gives each its code and version.
    /// </summary>
    public enum API
    {
        GENEWAYBILL,
        VEHEWB,
        GENCEWB,
        CANEWB,
        REJEWB,
        EXTENDVALIDITY,
        REGENTRIPSHEET,
        UPDATETRANSPORTER,
        GETEWAYBILL,
        GETEWBFORTRANSPORTER,
        GETEWBFORTRANSPORTERBYGSTIN,
        GETEWBOFOTHERPARTY,
        GETTRIPSHEET,
        GETTRANSPORTERDETAILS,
        GETHSNDETAILS,
        GETGSTINDETAILS,
        SEARCHTP,
        GSTR2A_GET_B2B,
        GSTR2A_GET_B2BA,
        GSTR2A_GET_CDN,
        GSTR2A_GET_CDNA,
        GSTR2A_GET_ISD,
        GSTR2A_GET_ISDA,
        GSTR2A_GET_TDS,
        GSTR2A_GET_TDSA,
        CHK_AUTH,
        GEN_AUTH_TOKEN,
        GEN_EWB_FROM_IRN,
        CAN_EWB,
        GSTR2B_DOWNLOAD,
        GET_TPDETAILS,
        GET_TPRETSTATUS,
        GEN_EINVOICE,
        CAN_EINVOICE,
        GET_EINVOICE_BYIRN
    }
}
