/*
 * Declares two enums: StoreFile with eight named values, and ActionType with values A, E and D.
 */
namespace JalneLia
{
    public enum StoreFile
    {
        ReportUSER,
        SalesmanUSER,
        ConsumerUSER,
        SpecificACCT,
        SpecificPROD,
        UserField,
        InvoiceType,
        ExpenseType
    }

    public enum ActionType
    {
        A,E,D
    }

}
