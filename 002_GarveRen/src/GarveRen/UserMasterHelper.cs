/*
 * Plain pair of strings: a user master name and a field name.
 */
namespace GarveRen
{
    public class UserMasterHelper
    {
        public string UserMasterName { get; set; }
        public string UserMasterFieldName { get; set; }
    }
}
