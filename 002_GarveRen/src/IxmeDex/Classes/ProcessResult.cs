namespace IxmeDex.Classes
{
    /// <summary>
    /// Outcome of a server call that can fail with the server's message.
    /// </summary>
    public class ProcessResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
