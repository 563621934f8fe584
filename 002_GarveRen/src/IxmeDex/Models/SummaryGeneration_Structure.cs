/*
 * Pairs a table name and description with a query string.
 */
namespace IxmeDex.Models
{
    public class SummaryGeneration_Structure
    {   
         public string TableName { get; set; }
         public string Description { get; set; }
         public string Query { get; set; }
    }
}
