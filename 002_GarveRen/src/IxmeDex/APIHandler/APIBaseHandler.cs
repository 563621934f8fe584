namespace IxmeDex.APIHandler
{
    /// <summary>
    /// The sync agent's REST client: the program's shared base client at the given address.
    /// </summary>
    class APIBaseHandler : LorbeDor.Class.APIBaseHandler
    {
        public APIBaseHandler(string baseUrl) : base(baseUrl) { }
    }
}
