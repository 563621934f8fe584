namespace RalroMex
{
    class HttpClient
    {
    }
}
