using System;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions
{
    [ValueObject<int>(conversions: Conversions.NewtonsoftJson)]
    [Instance(name: "None", value: 0)]
    public partial struct PostSyncActionId : IComparable
    {
        /// <summary>
        /// Parsing throws on text that is not an integer, and the result must still be greater than
        /// zero.
        /// </summary>
        public static implicit operator PostSyncActionId(string value) => From(int.Parse(value));
        
        private static Validation Validate(int value)
        {
            // The None instance holds 0, which this rule would reject, so it can only come from
            // the predefined instance.
            if (value <= 0)
            {
                return Validation.Invalid("Post-sync Action ID must be greater than zero.");
            }
            return Validation.Ok;
        }

        partial class PostSyncActionIdNewtonsoftJsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                serializer.Serialize(writer, ((PostSyncActionId)value).Value);

            /// <summary>
            /// A JSON null gives no value; a number such as 0 or -5 fails validation when read.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer) =>
                serializer.Deserialize<int?>(reader) is { } underlying ? Deserialize(underlying) : (PostSyncActionId)null!;
        }
    }
}
