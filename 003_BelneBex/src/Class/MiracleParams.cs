/*
 * Parses a delimited parameter string into a settings object: records are split on "#R#", each
 * record is split on "#C#" into key and value, and the key is looked up without regard to case in
 * KeyMap. A matched key is written through reflection to the property it names, converted
 * according to that property's type. Keys missing from the map are ignored, and a repeated key
 * overwrites the earlier one. For example, "SHOWGUI#C#1#R#CMP_NAME#C#ABC" sets ShowGUI to true and
 * Cmp_Name to "ABC". Every other property keeps its default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelneBex.Class
{
    public class MiracleParams
    {
        public bool IsShipToParty { get; set; } = false;
        public bool uPrdEWEI { get; set; } = false;
        public bool SignalR { get; set; } = false;
        public bool ShowGUI { get; set; } = false;

        /// <summary>
        /// KeyMap has no entry for this property, so Parse always leaves it empty.
        /// </summary>
        public string Gsrt1Month { get; set; } = string.Empty;

        public string Cmp_Path { get; set; } = string.Empty;

        public string Cmp_Name { get; set; } = string.Empty;

        public string Year_Path { get; set; } = string.Empty;

        public string Year_No { get; set; } = string.Empty;

        public bool RestFOLD { get; set; } = false;

        public bool NewHSN { get; set; } = false;

        public bool NilRate { get; set; } = false;

        public bool OneLedger { get; set; } = false;

        public bool Export_ShipToGSTIN_ShipToTrdName { get; set; } = false;

        /// <summary>
        /// Maps accepted input keys to property names. The key for MiracleVersion is its own name,
        /// and because the comparer ignores case, "miracleversion" also matches.
        /// </summary>
        private static readonly Dictionary<string, string> KeyMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
{
    { "ISSHIPTOPARTY", nameof(IsShipToParty) },
    { "UPRDEWEI", nameof(uPrdEWEI) },
    { "SIGNALR", nameof(SignalR) },
    { "SHOWGUI", nameof(ShowGUI) },

    { "RESTFOLD", nameof(RestFOLD) },
    { "NEWHSN", nameof(NewHSN) },
    { "NILRATE", nameof(NilRate) },
    { "ONELEDGER", nameof(OneLedger) },
    { "EXPORT_SHIPTOGSTIN_SHIPTOTRDNAME", nameof(Export_ShipToGSTIN_ShipToTrdName) },

    { "CMP_PATH", nameof(Cmp_Path) },
    { "CMP_NAME", nameof(Cmp_Name) },
    { "YEAR_PATH", nameof(Year_Path) },
    { "YEAR_NO", nameof(Year_No) },
    { "RS_PATH", nameof(ReportStoragePath) },
    { nameof(MiracleVersion), nameof(MiracleVersion) }
};
        public static MiracleParams Parse(string paramString)
        {
            MiracleParams result = new MiracleParams();
            // A null, empty or whitespace-only input returns an object that holds only defaults.
            if (string.IsNullOrWhiteSpace(paramString))
                return result;

            string[] segments = paramString.Split(new[] { "#R#" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string seg in segments)
            {
                // RemoveEmptyEntries affects which part is read as the key. "#C#x" yields only
                // "x", so "x" is taken as the key with an empty value. Any text after a second
                // "#C#" is dropped.
                string[] kv = seg.Split(new[] { "#C#" }, StringSplitOptions.RemoveEmptyEntries);
                if (kv.Length == 0) continue;

                string key = kv[0].Trim();
                string val = kv.Length > 1 ? kv[1].Trim() : string.Empty;

                if (KeyMap.TryGetValue(key, out string actualKey))
                {
                    var prop = typeof(MiracleParams).GetProperty(
                        actualKey,
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                    if (prop != null && prop.CanWrite)
                    {
                        // The conversion is chosen by the CLR type name. Any property type not
                        // listed in the switch is skipped silently.
                        string type = prop.PropertyType.Name;

                        switch (type)
                        {
                            case "String":
                                prop.SetValue(result, val, null);
                                break;
                            case "Int32":
                                // If parsing fails, the value falls back to 0. For example,
                                // "MiracleVersion#C#abc" sets MiracleVersion to 0.
                                prop.SetValue(result, int.TryParse(val, out int i) ? i : 0, null);
                                break;
                            case "Double":
                                prop.SetValue(result, double.TryParse(val, out double d) ? d : 0, null);
                                break;
                            case "Decimal":
                                prop.SetValue(result, decimal.TryParse(val, out decimal m) ? m : 0m, null);
                                break;
                            case "Boolean":
                                // Only the exact text "0" gives false. A missing or empty value,
                                // such as "SIGNALR" with no "#C#", gives true, and so do "false"
                                // and "no".
                                prop.SetValue(result, val == "0" ? false : true, null);
                                break;
                        }
                    }
                }
            }

            return result;
        }

        public int MiracleVersion { get; set; } = 0;
        public string ReportStoragePath { get; set; } = string.Empty;

        /// <summary>
        /// KeyMap has no entry for this property, so Parse always leaves it false.
        /// </summary>
        public bool lGSTR1MONTH { get; set; } = false;
    }
}
