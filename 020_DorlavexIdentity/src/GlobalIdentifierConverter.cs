using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Identity
{
    /// <summary>
    /// Extension methods that register the identifier converters on Newtonsoft.Json settings,
    /// either with a lookup or with lookups switched off.
    /// </summary>
    public static class GlobalIdentifierConverter
    {
        /// <summary>
        /// Just used for docs
        /// </summary>
        public const string _thisWillSerializeAsAString = "Just used for docs";
        /// <summary>
        /// Just used for docs
        /// </summary>
        public const string _theseWillSerializeAsStrings = "Just used for docs";

        /// <summary>
        /// Customises the seriliser to convert GlobalIDs to and from Ids.
        /// </summary>
        /// <param name="converters"></param>
        /// <param name="globalIdLookup"></param>
        public static void AddGlobalIdentifierJsonConverters(
            this ICollection<JsonConverter> converters,
            IGlobalIdentifierLookup globalIdLookup
        )
        {
            //Triple Passthroughs
            converters.Add(IntConverter.Instance);
            // The int passthrough converters are registered first; Newtonsoft.Json uses the first
            // converter whose CanConvert accepts a type, so order decides which one wins.
            converters.Add(IntNullableConverter.Instance);
            converters.Add(IntArrayConverter.Instance);
            converters.Add(IntListConverter.Instance);

            //3-way converters, can understandan
            // o Int ids
            // o Guid IDs
            // and output + loadup can be switched
            converters.Add(new GlobalIdentifierConverter<UserId>(globalIdLookup, false));
            // The false flag and the lookup here contrast with the true flag and null lookup used
            // when the converters are disabled below.
            converters.Add(new GlobalIdentifierNullableConverter<UserId>(globalIdLookup, false));
            converters.Add(new GlobalIdentifierListConverter<UserId>(globalIdLookup, false));

            //Dorlavex using int IDs.
            //Customers trying to use GIDs with dorlavex using int IDs will silent fail
            converters.Add(new UnifiedGlobalIdentifierConverter<UserId, UserGuid>(globalIdLookup.UserIdLookup, globalIdLookup.UserIdWriteFormat));
            // Each id kind gets its own lookup and write format from the supplied lookup, so one
            // service can write users as ints and databases as Guids.
            converters.Add(new UnifiedGlobalIdentifierConverter<DatabaseId, DatabaseGuid>(globalIdLookup.DatabaseIdLookup, globalIdLookup.DatabaseIdWriteFormat));
            converters.Add(new UnifiedGlobalIdentifierConverter<StatementId, StatementGuid>(globalIdLookup.StatementIdLookup, globalIdLookup.StatementIdWriteFormat));
        }
        /// <summary>
        /// Converts a JsonSerialiseSettings object to include the GID converters
        /// </summary>
        /// <param name="globalIdLookup"></param>
        /// <param name="baseSettings"></param>
        /// <returns></returns>
        public static JsonSerializerSettings AsSerializerSettings(this IGlobalIdentifierLookup globalIdLookup, JsonSerializerSettings baseSettings = null)
        {
            // Copies the base settings rather than mutating them, so the caller's settings never
            // gain these converters.
            var settings = baseSettings != null ? new JsonSerializerSettings(baseSettings) : new JsonSerializerSettings();
            settings.Converters.AddGlobalIdentifierJsonConverters(globalIdLookup);
            return settings;
        }
        /// <summary>
        /// Converts a JsonSerialiser to disable the GID converters.  Used when accepting string,Ids and writing out Strings.Ids.
        /// Your implementation should always pass through ints,[ints] without changes.  Outputting [GlobalIdentifier]- ArgumentException - can't serialise GIDs without a lookup.  Accepting raw Guids or lists of raw Guids.  
        /// Silent flow through for non-vogen strings.
        ///  
        /// </summary>
        /// <param name="jsonSerializerSettings"></param>
        /// <returns></returns>
        public static JsonSerializerSettings WithDisabledGlobalIdentifierJsonConverters(this JsonSerializerSettings jsonSerializerSettings)
        {
            // Unlike AsSerializerSettings, this adds to the passed settings in place and returns
            // the same object; calling it twice registers every converter twice.
            jsonSerializerSettings.Converters.Add(IntConverter.Instance);
            jsonSerializerSettings.Converters.Add(IntNullableConverter.Instance);
            jsonSerializerSettings.Converters.Add(IntArrayConverter.Instance);
            jsonSerializerSettings.Converters.Add(IntListConverter.Instance);
            jsonSerializerSettings.Converters.Add(new GlobalIdentifierConverter<UserId>((IGlobalIdentifierLookup)null, true));
            jsonSerializerSettings.Converters.Add(new GlobalIdentifierNullableConverter<UserId>((IGlobalIdentifierLookup)null, true));
            jsonSerializerSettings.Converters.Add(new GlobalIdentifierListConverter<UserId>((IGlobalIdentifierLookup)null, true));
            // With a null lookup, Format.Ordinal is passed as the write format.
            jsonSerializerSettings.Converters.Add(new UnifiedGlobalIdentifierConverter<UserId, UserGuid>(null, Format.Ordinal));  //Flakey but should work.  Dorlavex used only int userids.
            jsonSerializerSettings.Converters.Add(new UnifiedGlobalIdentifierConverter<DatabaseId, DatabaseGuid>(null, Format.Ordinal));
            jsonSerializerSettings.Converters.Add(new UnifiedGlobalIdentifierConverter<StatementId, StatementGuid>(null, Format.Ordinal));
            return jsonSerializerSettings;
        }
    }
}
