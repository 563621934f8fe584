namespace TaldaNor.GSTR2A.Models.Enums
{
    /// <summary>
    /// What MR.GSTR2A returns to the host: 1 for success, 0 stays for an unknown command,
    /// the failures are negative.
    /// </summary>
    public enum ResultCode
    {
        Success = 1,
        Failure = -1,
        InitFailed = -2,
        GenAccepted = -3
    }
}
