/*
 * A Newtonsoft.Json converter that reads a rebate type from either a number or an upper-case name
 * and writes the value unchanged. ReadJson returns an int for any numeric input and maps
 * RECEIVABLE, PAYABLE and CHILD to the enum. Anything else, including null or lower-case text,
 * falls back to Payable. CanConvert accepts only string or int targets.
 */
using System;
using Newtonsoft.Json;

namespace Dorlavex.Rebates.Models
{
    public class RebateTypeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonValue = reader.Value?.ToString();

            if (int.TryParse(jsonValue, out var result))
            {
                return result;
            }

            switch (jsonValue)
            {
                case "RECEIVABLE":
                    return RebateType.Receivable;
                case "PAYABLE":
                    return RebateType.Payable;
                case "CHILD":
                    return RebateType.Child;
            }

            return RebateType.Payable;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string) || objectType == typeof(int);
        }
    }
}
