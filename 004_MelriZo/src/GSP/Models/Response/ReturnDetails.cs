namespace MelriZo.GSP.Models.Response
{
    /// <summary>
    /// One filed return: period, return type, status and date of filing (dd-MM-yyyy).
    /// </summary>
    public class ReturnDetails
    {
        public string ret_prd { get; set; }
        public string rtntype { get; set; }
        public string status { get; set; }
        public string dof { get; set; }
    }
}
