namespace IxmeDex.Classes
{
    /// <summary>
    /// Level of a line in dsync.log; APIResponse marks the sync server's own error text.
    /// </summary>
    public enum LogType
    {
        Info,
        Error,
        Debug,
        APIResponse
    }
}
