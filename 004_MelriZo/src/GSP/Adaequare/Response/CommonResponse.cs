/*
 * Base for the reply wrappers here: handlers branch on success and pass message back on failure.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    public class CommonResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
