/*
 * Holds one deal property definition as a log entry, using PascalCase field names rather than the
 * underscore names of the company and contact property records. The nested string structure is
 * supplied or built by the constructor, stored in LogStructure and passed to
 * MetricsLogger.PayloadToString when text is needed. The log type and source come from static
 * fields.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotDealProperties : INoOrganisationEventLog
    {
        /// <summary>
        /// Has the company and contact property fields except Options: there is no single options
        /// string, only one option's label, value, description, order and hidden flag. All
        /// twenty-nine values are strings kept exactly as passed.
        /// </summary>
        public class HubspotDealPropertiesStructure : ILogStructure
        {
            public string Name { get; set; }
            public string Label { get; set; }
            public string PropertyType { get; set; }
            public string UpdatedAt { get; set; }
            public string CreatedAt { get; set; }
            public string FieldType { get; set; }
            public string Description { get; set; }
            public string GroupName { get; set; }
            public string CreatedUserId { get; set; }
            public string UpdatedUserId { get; set; }
            public string DisplayOrder { get; set; }
            public string Calculated { get; set; }
            public string ExternalOptions { get; set; }
            public string IsArchived { get; set; }
            public string HasUniqueValue { get; set; }
            public string Hidden { get; set; }
            public string ShowCurrencySymbol { get; set; }
            public string FormField { get; set; }
            public string HubspotDefined { get; set; }
            public string ReferencedObjectType { get; set; }
            public string MetadataArchivable { get; set; }
            public string MetadataReadOnlyDefinition { get; set; }
            public string MetadataReadOnlyValue { get; set; }
            public string MetadataReadOnlyOptions { get; set; }
            public string OptionLabel { get; set; }
            public string OptionValue { get; set; }
            public string OptionDescription { get; set; }
            public string OptionDisplayOrder { get; set; }
            public string OptionHidden { get; set; }
        }

        /// <summary>
        /// Returns the static tag as read at call time, so all instances agree on it.
        /// </summary>
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }
        
        /// <summary>
        /// Static and writable, shared by every instance; GetLogType and GetSource return whatever
        /// these hold when called.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.HUBSPOT_DEAL_PROPERTIES;
        public static string Source = "HubSpot";
        
        /// <summary>
        /// Adopts the caller's structure by reference, with no copy and no null check.
        /// </summary>
        public HubspotDealProperties(HubspotDealProperties.HubspotDealPropertiesStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Twenty-nine optional strings that default to null. With no options parameter, this list
        /// differs from the company and contact property constructors, so arguments written by
        /// position for those would misalign here; named arguments prevent that.
        /// </summary>
        public HubspotDealProperties(string  name = null, string label = null, string propertyType = null, string updatedAt = null, string createdAt = null, string fieldType = null, string description = null, string groupName = null, string createdUserId = null, string updatedUserId = null, string displayOrder = null, string calculated = null, string externalOptions = null, string isArchived = null, string hasUniqueValue = null, string hidden = null, string showCurrencySymbol = null, string formField = null, string hubspotDefined = null, string referencedObjectType = null, string metadataArchivable = null, string metadataReadOnlyDefinition = null, string metadataReadOnlyValue = null, string metadataReadOnlyOptions = null, string optionLabel = null, string optionValue = null, string optionDescription = null, string optionDisplayOrder = null, string optionHidden = null)
        {
            LogStructure = new HubspotDealPropertiesStructure { Name = name,Label = label,PropertyType = propertyType,UpdatedAt = updatedAt,CreatedAt = createdAt,FieldType = fieldType,Description = description,GroupName = groupName,CreatedUserId = createdUserId,UpdatedUserId = updatedUserId,DisplayOrder = displayOrder,Calculated = calculated,ExternalOptions = externalOptions,IsArchived = isArchived,HasUniqueValue = hasUniqueValue,Hidden = hidden,ShowCurrencySymbol = showCurrencySymbol,FormField = formField,HubspotDefined = hubspotDefined,ReferencedObjectType = referencedObjectType,MetadataArchivable = metadataArchivable,MetadataReadOnlyDefinition = metadataReadOnlyDefinition,MetadataReadOnlyValue = metadataReadOnlyValue,MetadataReadOnlyOptions = metadataReadOnlyOptions,OptionLabel = optionLabel,OptionValue = optionValue,OptionDescription = optionDescription,OptionDisplayOrder = optionDisplayOrder,OptionHidden = optionHidden};
        }
        
        /// <summary>
        /// Only the constructors assign it; cast to HubspotDealPropertiesStructure to read
        /// individual fields.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
