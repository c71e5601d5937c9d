using System.Collections.Generic;
using Vogen;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.ComponentModel;
using System;
using System.Linq;

namespace Dorlavex.ETL.SyncSources.Incrementals
{
    [ValueObject(typeof(string), conversions: Conversions.SystemTextJson | Conversions.TypeConverter)]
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

        // IncrementalProcessTypeSystemTextJsonConverter: the one Vogen generates from the conversions argument stands (it reads through __Deserialize, so Validate runs and a JSON null gives null).
        
        // IncrementalProcessTypeTypeConverter: the one Vogen generates from the conversions argument stands (it reads through __Deserialize, so Validate runs and a JSON null gives null).
    }
}
