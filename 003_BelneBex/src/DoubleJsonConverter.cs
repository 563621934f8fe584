/*
 * Serializes decimal, float and double values to JSON, writing values with no fractional part as
 * integers and others as they are. WriteJson asks IsWholeValue whether truncating the number
 * leaves it unchanged, then writes either its Int64 form or the original value as raw JSON.
 */
using Newtonsoft.Json;
using System;

namespace BelneBex
{
    public class DoubleJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(decimal) || objectType == typeof(float) || objectType == typeof(double) || objectType == typeof(decimal?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // For example, 12.0m is written as 12, while 12.5 is written as 12.5.
            if (IsWholeValue(value))
                writer.WriteRawValue(JsonConvert.ToString(Convert.ToInt64(value)));

            else
                writer.WriteRawValue(JsonConvert.ToString(value));
        }
        /// <summary>
        /// Compares the value with Math.Truncate of itself. Types other than the handled numerics
        /// give false, and so does any exception thrown during the check.
        /// </summary>
        public static bool IsWholeValue(object value)
        {
            try
            {
                if (value is decimal)
                {
                    decimal temp = (decimal)value;
                    return (temp == Math.Truncate(temp));
                }
                else if (value is decimal?)
                {
                    decimal? temp = (decimal?)value;
                    return (temp == Math.Truncate((decimal)temp));
                }
                else if (value is float || value is double)
                {
                    double temp = Convert.ToDouble(value);
                    return (temp == Math.Truncate(temp));
                }
                else { return false; }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
