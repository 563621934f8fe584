/*
 * Carries one settable string property named nodeIdFieldName.
 */
namespace GarveRen
{
    public class ReturnParameters
    {
        public string nodeIdFieldName { get; set; }

    }
}
