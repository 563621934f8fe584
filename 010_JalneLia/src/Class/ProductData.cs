/*
 * Holds two plain property bags with no behaviour beyond auto-properties and empty constructors.
 * ProductData carries three strings, seven decimals, a ClMethod string and a _TREADGOOD flag.
 * ProductQty groups twelve decimals into four sets of Q1, Q2 and AM values.
 */
namespace JalneLia.Class
{
    public class ProductData
    {
        public string FIELD01 { get; set; }
        public string FIELD58 { get; set; }
        public string FIELD09 { get; set; }

        public decimal M29F13 { get; set; }
        public decimal MB2F80 { get; set; }
        public decimal MB2F81 { get; set; } 
        public decimal MB2F98 { get; set; }
        public decimal ClStock { get; set; }
        public decimal ClAmt { get; set; }
        public decimal OpRate { get; set; }
        public string ClMethod { get; set; }
        public bool _TREADGOOD { get; set; }
        public ProductData()
        {

        }
    }
    /// <summary>
    /// Casing is not uniform (nCRQ1 beside nCrQ2 and nCrAM), so any code that binds these
    /// properties by name must match each spelling exactly.
    /// </summary>
    public class ProductQty
    {
        public decimal nOpQ1 { get; set; }
        public decimal nOpQ2 { get; set; }
        public decimal nOpAM { get; set; }
        public decimal nClQ1 { get; set; }
        public decimal nClQ2 { get; set; }
        public decimal nClAM { get; set; }
        public decimal nCRQ1 { get; set; }
        public decimal nCrQ2 { get; set; }
        public decimal nCrAM { get; set; }
        public decimal nDbQ1 { get; set; }
        public decimal nDbQ2 { get; set; }
        public decimal nDbAM { get; set; }
        public ProductQty()
        {

        }
    }
}
