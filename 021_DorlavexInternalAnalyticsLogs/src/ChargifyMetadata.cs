/*
 * Wraps one six-field text record (resource id, name, value, metadata id and two timestamps) as an
 * INoOrganisationEventLog. Both constructors set the get-only LogStructure, and PayloadToString
 * gives it to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ChargifyMetadata : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public static TypeEnum LogType = TypeEnum.CHARGIFY_METADATA;
        public static string Source = "Chargify";

        /// <summary>
        /// Keeps the passed structure by reference. A bare null literal binds here and leaves
        /// LogStructure null.
        /// </summary>
        public ChargifyMetadata(ChargifyMetadataStructure properties)
        {
            LogStructure = properties;
        }

        public class ChargifyMetadataStructure : ILogStructure
        {
            public string ResourceId { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
            public string MetadataId { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }

            public ChargifyMetadataStructure()
            {
            }
        }

        /// <summary>
        /// All six arguments default to null. Name and Value are independent, so an entry can carry
        /// a name with a null value.
        /// </summary>
        public ChargifyMetadata(string resourceId = null, string name = null, string value = null, string metadataId = null, string createdAt = null, string updatedAt = null)
        {
            LogStructure = new ChargifyMetadataStructure()
            {
                ResourceId = resourceId,
                Name = name,
                Value = value,
                MetadataId = metadataId,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
            };
        }

        public ILogStructure LogStructure { get; }


        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
