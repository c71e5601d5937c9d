using System.Collections.Generic;
using Vogen;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.ComponentModel;
using System;
using System.Linq;

namespace Dorlavex.ETL.SyncSources.Incrementals
{
    [ValueObject<string>( conversions: Conversions.SystemTextJson | Conversions.TypeConverter)]
    [Instance("ByKey", "ByKey", "")]
    [Instance("ByDate", "ByDate", "")]
    [Instance("RealTime", "RealTime", "")]
    public partial struct IncrementalProcessType
    {
        /// <summary>
        /// Validate checks against this list, so a value added here must also get a matching
        /// Instance attribute above, or it will pass validation yet have no predefined instance.
        /// </summary>
        public static List<string> ValidStrings { get; } = new List<string>
        {
            "ByKey",
            "ByDate",
            "RealTime",
        };

        private static Validation Validate(string value)
        {
            // The match is ordinal and case-sensitive, so "bykey" or " ByKey" is rejected; null is
            // rejected too.
            if (!ValidStrings.Contains(value))
            {
                var errorMessage = $"Process type '{value}' is not one of {string.Join(", ", ValidStrings)}.";
                return Validation.Invalid(errorMessage);
            }
            return Validation.Ok;
        }

        partial class IncrementalProcessTypeSystemTextJsonConverter
        {
            /// <summary>
            /// Routes through Deserialize rather than From, so JSON input still passes Validate and
            /// a bad string fails the read.
            /// </summary>
            public override IncrementalProcessType Read(ref System.Text.Json.Utf8JsonReader reader, System.Type typeToConvert, System.Text.Json.JsonSerializerOptions options) =>
                Deserialize(reader.GetString()!);
        }
        
        partial class IncrementalProcessTypeTypeConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) =>
                sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

            public override object? ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value)
            {
                if (value is string stringValue)
                {
                    // Strings from configuration or binding go through the same validation as
                    // JSON, so an unknown process type throws here.
                    return Deserialize(stringValue);
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext? context, Type sourceType) =>
                sourceType == typeof(string) || base.CanConvertTo(context, sourceType);

            public override object? ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType)
            {
                if (value is IncrementalProcessType id && destinationType == typeof(string))
                {
                    // Writes the bare string, which ConvertFrom reads back unchanged.
                    return id.Value;
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
