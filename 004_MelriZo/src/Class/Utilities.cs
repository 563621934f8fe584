/*
 * Static helpers shared by the rest of the program: lookup tables that map reason labels to
 * numeric code strings, reshaping of date-time text into a comma-separated field list, JSON export
 * of any object to a file, regex filters that strip unwanted characters, pin-code trimming, and
 * April-to-March year ranges. The only shared state is the three static dictionaries, and no
 * method depends on another being called first. FormatPinCode and FormatPinCodeNumeric both go
 * through RemoveNonNumeric, and Json_Export reports success and failure through
 * GlobalClass.WriteLog.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Linq;
using BelneBex;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using RestSharp;

namespace MelriZo.Class
{
    public class Utilities
    {
        /// <summary>
        /// Keys are the labels and values are code strings, so a caller looks up by label to get
        /// the code, for example "Order Cancelled" gives "2".
        /// </summary>
        public static Dictionary<string, string> cancelReasons = new Dictionary<string, string>()
        {
            { "Duplicate", "1" },
            { "Order Cancelled", "2" },
            { "Data Entry mistake", "3" },
            { "Others", "4" }
        };

        public static Dictionary<string, string> updateVehicleReasons = new Dictionary<string, string>()
        {             
            { "Due To Break Down", "1" },
            { "Due to Transhipment", "2" },
            { "Others", "3" },
            { "First Time", "4"}
        };

        public static Dictionary<string, string> extendValidityReasons = new Dictionary<string, string>()
        {
            { "Natural Calamity" , "1" },
            { "Law and Order Situation", "2" },
            { "Transhipment", "3" },
            { "Accident", "4" },
            { "Other", "5" }
        };

        #region "public methods"

        /// <summary>
        /// Returns "" for null or blank input, and also when the text has no space separating a
        /// date from a time. The time part needs hours, minutes and seconds separated by colons.
        /// </summary>
        public static string StrToVFPDate(string strDate, bool isPortal = false)
        {
            if (string.IsNullOrWhiteSpace(strDate))
            {
                return "";
            }
            int new_hour = 0;
            String returnString = String.Empty;
            string[] existing_datetime = strDate.ConverttoString().Split(' ');
            if (existing_datetime.Length >= 2)
            {
                // Either "/" or "-" may separate the date parts, so "05-03-2024" splits the same
                // way as "05/03/2024".
                string[] existing_date = existing_datetime[0].Split(new string[] { "/", "-" }, StringSplitOptions.None);
                string[] existing_time = existing_datetime[1].Split(':');
                // Any "PM" in the string moves hours below 12 up by 12, so "05/03/2024 02:15:30
                // PM" gives "2024, 03, 05, 14, 15, 30". "12:xx AM" gives hour 0.
                int hour = Convert.ToInt32(existing_time[0]);
                if (strDate.Contains("PM") && hour < 12)
                {
                    new_hour = hour + 12;
                }
                else if (strDate.Contains("AM") && hour == 12)
                {
                    new_hour = 0;
                }
                else
                {
                    new_hour = hour;
                }
                // With isPortal the date is read as month/day/year, otherwise as day/month/year,
                // so "03/05/2024 14:15:30" gives "2024, 03, 05, 14, 15, 30" with isPortal and
                // "2024, 05, 03, 14, 15, 30" without it.
                if (isPortal)
                {
                    returnString = existing_date[2] + ", " + existing_date[0] + ", " + existing_date[1] + ", " + new_hour.ToString() + ", " + existing_time[1] + ", " + existing_time[2];
                }
                else
                {
                    returnString = existing_date[2] + ", " + existing_date[1] + ", " + existing_date[0] + ", " + new_hour.ToString() + ", " + existing_time[1] + ", " + existing_time[2];
                }
            }

            return returnString;
        }

        /// <summary>
        /// Serialize input modelObject to json format and export to create output file.
        /// </summary>
        /// <param name="modelObject">The model object that needs to be serialized.</param>
        /// <param name="exportFilePath">The path of file that is to be created to export data from model file to json format.</param>
        public static bool Json_Export(object modelObject,string exportFilePath)
        {
            bool isSaved = false;
            try
            {
                if(modelObject != null)
                {
                    string jsonString = JsonConvert.SerializeObject(modelObject, Formatting.Indented, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore, // ignore property on matching default value
                        NullValueHandling = NullValueHandling.Ignore, // ignore property on null value
                        Converters = new List<JsonConverter>
                        {
                         new DoubleJsonConverter()
                        }
                    });
                    if(!String.IsNullOrEmpty(jsonString))
                    {
                        // WriteAllText replaces any existing file at this path.
                        System.IO.File.WriteAllText(exportFilePath, jsonString);
                        GlobalClass.WriteLog(String.Format("Json file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);
                        isSaved = true; ;
                    }
                }
            }
            catch(Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return isSaved;
        }

        /// <summary>
        /// Keeps whitespace, ASCII letters, digits and the characters / , @ # &amp; -, so "A-12,
        /// Rd. (N)" becomes "A-12, Rd N".
        /// </summary>
        public static string RemoveSpecialChars(string mData)
        {
            mData = Regex.Replace(mData, @"[^\sA-Za-z0-9/,@#&\-]", "");
            return mData.Replace("%", "").Replace("$", "");
        }

        /// <summary>
        /// Keeps only whitespace, ASCII letters and hyphens, so digits are removed as well, and
        /// "St. 5-B" becomes "St -B".
        /// </summary>
        public static string RemoveNonAlphaChars(string mData)
        {
            mData = Regex.Replace(mData, @"[^\sA-Za-z-]", "");
            return mData.Replace("%", "").Replace("$", "");
        }

        /// <summary>
        /// Like RemoveSpecialChars, but the comma, @, # and &amp; are also removed.
        /// </summary>
        public static string RemoveAllSpecialChars(string mData)
        {
            mData = Regex.Replace(mData, @"[^\sA-Za-z0-9-/]", "");
            return mData.Replace("%", "").Replace("$", "");
        }

        public static string RemoveNonNumeric(string mData)
        {
            return Regex.Replace(mData, @"[^0-9]", "");
        }

        /// <summary>
        /// Whitespace is removed too, so "AB 12-C" becomes "AB12C".
        /// </summary>
        public static string RemoveAllExceptNumberAndDigits(string mData)
        {
            return Regex.Replace(mData, @"[^A-Za-z0-9]", "");
        }

        /// <summary>
        /// "0" is treated as no pin code and returns "". Otherwise only the digits are kept and cut
        /// to the first six, so "560 0017" becomes "5600017" and then "560001".
        /// </summary>
        public static string FormatPinCode(string pinCode)
        {
            if (pinCode == "0")
            {
                return "";
            }
            pinCode = RemoveNonNumeric(pinCode);
            if (pinCode.Length > 6)
            {
                pinCode = pinCode.Substring(0, 6);
            }
            return pinCode;
        }

        /// <summary>
        /// Null, empty or "0" gives 0. Other input is trimmed the same way as in FormatPinCode
        /// before conversion, and six digits always fit in an int.
        /// </summary>
        public static int FormatPinCodeNumeric(string pinCode)
        {
            if (pinCode == "0" || String.IsNullOrEmpty(pinCode))
            {
                return 0;
            }
            pinCode = RemoveNonNumeric(pinCode);
            if (pinCode.Length > 6)
            {
                pinCode = pinCode.Substring(0, 6);
            }
            return Convert.ToInt32(pinCode);
        }

        /// <summary>
        /// April to December gives 1 April of that year to 31 March of the next year. January to
        /// March gives the range that started the previous April, so 15 Feb 2024 gives 1 Apr 2023
        /// to 31 Mar 2024. Both results are at midnight, so eDate is the start of 31 March.
        /// </summary>
        public static void GetFinyearDateRange(DateTime dDate, ref DateTime sDate, ref DateTime eDate)
        {
            switch (dDate.Month)
            {
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    sDate = new DateTime(dDate.Year, 4, 1);
                    eDate = new DateTime(dDate.Year + 1, 3, 31);
                    break;
                default:
                    sDate = new DateTime(dDate.Year - 1, 4, 1);
                    eDate = new DateTime(dDate.Year, 3, 31);
                    break;
            }
        }
        #endregion
    }
}
