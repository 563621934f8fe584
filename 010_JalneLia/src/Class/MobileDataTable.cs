/*
 * Groups one RKANV02 object with two RKANV03 lists and a query string. The constructor creates the
 * object and both lists, so only _query starts out null.
 */
using System.Collections.Generic;

namespace JalneLia.Class
{
    public class MobileDataTable
    {
        public MobileDataTable()
        {
            _table = new RKANV02();
            _fields = new List<RKANV03>();
            _extraFields = new List<RKANV03>();
        }

        public RKANV02 _table { get; set; }
        public List<RKANV03> _fields { get; set; }
        public string _query { get; set; }
        public List<RKANV03> _extraFields { get; set; }
    }

}
