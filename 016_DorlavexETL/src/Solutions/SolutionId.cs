using System;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.Solutions
{
    [ValueObject<int>(conversions: Conversions.NewtonsoftJson)]
    [Instance(name: "None", value: 0)]
    public partial struct SolutionId : IComparable
    {
        /// <summary>
        /// int.Parse throws on non-numeric text, and "0" or a negative number then fails Validate.
        /// </summary>
        public static implicit operator SolutionId(string value) => From(int.Parse(value));
        
        private static Validation Validate(int value)
        {
            // Zero is rejected here even though the None instance holds 0, so None exists only as
            // a predefined instance and is never built from input.
            if (value <= 0)
            {
                return Validation.Invalid("Solution ID must be greater than zero.");
            }
            return Validation.Ok;
        }

        partial class SolutionIdNewtonsoftJsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                serializer.Serialize(writer, ((SolutionId)value).Value);

            /// <summary>
            /// A JSON null reads as no value instead of throwing; any number goes through
            /// validation, so 0 in JSON fails.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer) =>
                serializer.Deserialize<int?>(reader) is { } underlying ? Deserialize(underlying) : (SolutionId)null!;
        }
    }
}
