/*
 * Plain data holder pairing a DBFName and query text with lists of update fields and where
 * conditions.
 */
using System.Collections.Generic;

namespace IxmeDex
{
    public class QueryInfo
    {
        public string DBFName { get; set; }
        public string Query { get; set; }
        public List<string> listOfUpdateFields { get; set; }
        public List<string> listOfWhereConditions { get; set; }
    }
}
