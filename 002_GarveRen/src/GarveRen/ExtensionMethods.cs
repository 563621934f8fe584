using System;
using System.Collections.Generic;
using System.Data;

using System.Linq;

namespace GarveRen
{
    #region Extension Classes

    public static class ExtensionMethods
    {
        /// <summary>
        /// ConvertToString: This will convert any object to string type
        /// </summary>
        /// <param name="data"></param>
        /// <returns>string</returns>

        public static string ConvertToString(this Object data)
        {
            string strdata = "";
            try
            {
                if (data != null)
                {
                    // Result is trimmed, so whitespace-only values become "".
                    strdata = System.Convert.ToString(data).Trim();
                }
            }
            catch (Exception ex)
            {
            }
            return strdata;
        }

        /// <summary>
        /// ConvertToDecimal: This will convert any object to decimal type
        /// </summary>
        /// <param name="data"></param>
        /// <returns>decimal</returns>

        public static decimal ConvertToDecimal(this Object data)
        {
            decimal dataDecimal;
            dataDecimal = 0;
            try
            {
                if (data != null && data != DBNull.Value)
                {
                    string dataStr = System.Convert.ToString(data).Trim();
                    if (!string.IsNullOrEmpty(dataStr))
                    {
                        // Parses with the current culture, so separators like "1,5" read
                        // differently per locale; any failure leaves 0.
                        dataDecimal = Convert.ToDecimal(dataStr);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return dataDecimal;
        }

        /// <summary>
        /// JSubstring: This will extract the substring from object data
        /// </summary>
        /// <param name="data"></param>
        /// <returns>string</returns>

        public static string JSubstring(this Object data, int position, int noOfCharacter = -1)
        {
            string dataStr = "";
            try
            {
                if (data != null)
                {
                    dataStr = System.Convert.ToString(data);
                    // Start at or past the end yields "".
                    if (dataStr.Length <= position) { return ""; };
                    // A count of -1 or one that runs past the end returns the rest: "abcdef" from
                    // 4 for 10 gives "ef".
                    if (noOfCharacter != -1 && dataStr.Length - position >= noOfCharacter)
                    {
                        return dataStr.Substring(position, noOfCharacter);
                    }
                    return dataStr.Substring(position);
                }
            }
            catch (Exception ex)
            {
            }
            // If Substring throws, for example on a negative position, the whole converted string
            // is returned.
            return dataStr;
        }


        /// <summary>
        /// ConvertToBoolean: This will convert any object to boolean type
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Boolean</returns>
        public static bool ConvertToBoolean(this Object data)
        {
            bool bl = false;
            if (data != null && !Convert.IsDBNull(data))
            {
                // Unlike the other converters, nothing is caught here: "yes" throws
                // FormatException.
                bl = System.Convert.ToBoolean(data);
            }
            return bl;
        }

        /// <summary>
        /// SplitInChunk: This will split in chunuk based on the provide chuck size
        /// </summary>
        /// <param name="data"></param>
        /// <param name="chunkSize"></param>
        /// <returns>List<String></returns>
        public static List<string> SplitInChunk(this string data, int chunkSize)
        {
            List<string> L = new List<string>();  // always instantiate!!!!!
            if (data != null && !Convert.IsDBNull(data))
            {
                // The trailing remainder is dropped: length 10, size 3 gives three chunks; a size
                // of 0 throws.
                return (from i in Enumerable.Range(0, data.Length / chunkSize)
                        select data.Substring(i * chunkSize, chunkSize))
                        .ToList();
            }
            return L;
        }
        /// <summary>
        /// SplitInChunkAnyLength: This will split in chunuk based on the provide chuck size
        /// </summary>
        /// <param name="data"></param>
        /// <param name="chunkSize"></param>
        /// <returns>List<String></returns>
        public static List<string> SplitInChunkAnyLength(this string data, int chunkSize)
        {
            List<string> L = new List<string>();
            // Keeps the remainder (10 by 3 gives 3,3,3,1); chunkSize must be positive and data
            // non-null.
            for (int i = 0; i < data.Length; i += chunkSize)
            {
                L.Add(data.Substring(i, Math.Min(chunkSize, data.Length - i)));
            }
            return L;

        }


        /// <summary>
        /// SplitInDictionary: This will split a string in Dictionary of key value pair
        /// </summary>
        /// <param name="data"></param>
        /// <param name="firstSeparator"></param>
        /// <param name="secondSeparator"></param>
        /// <returns>Dictionary</returns>
        public static Dictionary<String, String> SplitInDictionary(this string data, string firstSeparator, string secondSeparator)
        {
            Dictionary<String, String> dictDataCommon = new Dictionary<String, String>();
            if (data != null)
            {
                string[] keyValuePairs = data.Split(new[] { firstSeparator }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var keyValStr in keyValuePairs)
                {
                    // Only the first two pieces count, so "a=1=2" stores a as "1"; "=1" stores key
                    // "1" with "".
                    string[] keyvalueSepArray = keyValStr.Split(new[] { secondSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyvalueSepArray != null && keyvalueSepArray.Length != 0)
                    {
                        // Add throws on a repeated key, including keys equal only after trimming.
                        dictDataCommon.Add(keyvalueSepArray[0].Trim(), keyvalueSepArray.Length > 1 ? keyvalueSepArray[1].Trim() : "");
                    }

                }

            }
            return dictDataCommon;
        }


    }
    #endregion
}
