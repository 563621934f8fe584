/*
 * Base for reply wrappers: handlers branch on success and return message on failure.
 */
namespace MelriZo.GSP.Models.Response
{
    public class CommonResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
