/*
 * Plain settable data with no behavior: last-sync times and running flags for the DL, UL and MP
 * groups, a sync Interval, flags recording whether named objects are null, progress values
 * (ProPer, ProPac, ProAct), a Yearlist string and MVersion; every property starts at its type's
 * default.
 */
using System;

namespace JalneLia.Model
{
    class GUI
    {
        public DateTime DL_LastSync { get; set; }
        public DateTime UL_LastSync { get; set; }
        public int Interval { get; set; }

        public bool UL_IsRunning { get; set; }

        public bool DL_IsRunning { get; set; }
        public DateTime MP_LastSync { get; set; }
        public bool MP_IsRunning { get; set; }
        public bool IsRunning_WifiManager { get; set; }
        public bool IsProcessRunning_UM { get; set; }
        public bool IsNull_shWeb { get; set; }
        public bool IsNull_shWifi { get; set; }
        public bool IsNull_WifiManager { get; set; }
        public bool IsNull_ObjMSync { get; set; }
        public bool IsNull_Sconfig { get; set; }
        public int ProPer { get; set; }
        public string ProPac { get; set; }
        public string ProAct { get; set; }
        public string Yearlist { get; set; }
        public string MVersion { get; set; }
    }
}
