/*
 * Holds one lock record as a plain data model with settable properties and no logic of its own;
 * the status and time are kept as strings, not parsed.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SQLite;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Security.Principal;
using Microsoft.AspNet.SignalR.Client;
using TaldaNor;

namespace ElbeTor
{
    public class MRLOCK48
    {
        //鎖號
        public int K48F02 { get; set; }

        //鎖狀態 1:開啟 2:關閉
        public string K48F03 { get; set; }

        //多報式-定案時間
        public string K48F06 { get; set; }

        /// <summary>
        /// Sets nothing, so the lock number starts at zero and both strings start as null until
        /// assigned.
        /// </summary>
        public MRLOCK48()
        {
            //Model
        }
    }
}
