using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace RalroMex
{
    /// <summary>
    /// Reads a statement's Record, which arrives as an array of records, as a single record
    /// object when the statement has one row, or as null or an empty string when it has none.
    /// </summary>
    public class JsonStatementRecordConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<StatementRecord>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            List<StatementRecord> records = new List<StatementRecord>();
            if (token.Type == JTokenType.Array)
                records = token.ToObject<List<StatementRecord>>(serializer);
            else if (token.Type == JTokenType.Object)
                records.Add(token.ToObject<StatementRecord>(serializer));
            return records;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
