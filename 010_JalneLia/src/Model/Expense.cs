namespace JalneLia.Model
{
    /// <summary>An expense account of the invoice/expense type setup (RKACCM45E store).</summary>
    public class Expense
    {
        public string FIELD02 { get; set; }
        public string FIELD03 { get; set; }
        public string FIELD04 { get; set; }
        public string FIELD05 { get; set; }
        public string FIELD06 { get; set; }
        public float FIELD07 { get; set; }
        public string FIELD08 { get; set; }
        public string FIELD09 { get; set; }
        public int FIELD12 { get; set; }
        public string FIELD14 { get; set; }
        public string FIELD16 { get; set; }
        public string FIELD17 { get; set; }
        public string FIELD21 { get; set; }
        public string FIELD22 { get; set; }
        public string FIELD32 { get; set; }
        public string FIELD53 { get; set; }
        public string FIELD54 { get; set; }
        public string FIELD56 { get; set; }
        public string FIELD61 { get; set; }
        public string FIELD62 { get; set; }
        public string FIELD63 { get; set; }
        public string FIELD71 { get; set; }
        public string FIELD75 { get; set; }
        public string FIELD99 { get; set; }
        public string M45F76 { get; set; }
        public string M45F84 { get; set; }
        public string M45F87 { get; set; }
        public string M45F98 { get; set; }
    }

    /// <summary>An invoice type of the invoice/expense type setup (RKACCM45I store).</summary>
    public class InvoiceType
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD05 { get; set; }
        public string FIELD09 { get; set; }
        public string FIELD10 { get; set; }
        public string FIELD20 { get; set; }
        public string FIELD21 { get; set; }
        public string FIELD22 { get; set; }
        public string FIELD32 { get; set; }
        public string FIELD99 { get; set; }
        public string M45F81 { get; set; }
        public string M45F98 { get; set; }
    }
}
