/*
 * Packages one company property definition as a log entry: its fields live in a nested structure
 * of strings, which the caller either supplies whole or has the named-argument constructor build.
 * GetLogType and GetSource answer from two static fields, and PayloadToString passes the stored
 * structure to MetricsLogger.PayloadToString for its text form. Nothing here parses, validates or
 * converts a value.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotCompanyProperties : INoOrganisationEventLog
    {
        /// <summary>
        /// All fields are strings, whether they hold dates, ids, order numbers or flags, so each
        /// keeps the caller's format and null marks an absent value. The Option_ fields sit beside
        /// the property's own fields, so one instance carries a single option's values in one flat
        /// row.
        /// </summary>
        public class HubspotCompanyPropertiesStructure : ILogStructure
        {
            public string Name { get; set; }
            public string Label { get; set; }
            public string Property_type { get; set; }
            public string Updated_at { get; set; }
            public string Created_at { get; set; }
            public string Field_type { get; set; }
            public string Description { get; set; }
            public string Group_name { get; set; }
            public string Created_user_id { get; set; }
            public string Updated_user_id { get; set; }
            public string Display_order { get; set; }
            public string Calculated { get; set; }
            public string External_options { get; set; }
            public string Is_archived { get; set; }
            public string Has_unique_value { get; set; }
            public string Hidden { get; set; }
            public string Show_currency_symbol { get; set; }
            public string Form_field { get; set; }
            public string Hubspot_defined { get; set; }
            public string Referenced_object_type { get; set; }
            public string Metadata_archivable { get; set; }
            public string Metadata_read_only_definition { get; set; }
            public string Metadata_read_only_value { get; set; }
            public string Metadata_read_only_options { get; set; }
            public string Options { get; set; }
            public string Option_label { get; set; }
            public string Option_value { get; set; }
            public string Option_description { get; set; }
            public string Option_display_order { get; set; }
            public string Option_hidden { get; set; }
        }

        /// <summary>
        /// Reads the shared static field on each call, so every instance gives the same tag and a
        /// reassignment is seen by all of them.
        /// </summary>
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }
        
        public static TypeEnum LogType = TypeEnum.HUBSPOT_COMPANY_PROPERTIES;
        public static string Source = "HubSpot";
        
        /// <summary>
        /// Keeps the caller's object by reference, with no copy and no null check, so edits the
        /// caller later makes through its own reference appear in the payload.
        /// </summary>
        public HubspotCompanyProperties(HubspotCompanyProperties.HubspotCompanyPropertiesStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Each of the thirty parameters is an optional string that defaults to null, so a call
        /// with no arguments yields a structure of nulls. Because every parameter has the same
        /// type, a positional call that skips or swaps an argument still compiles and puts values
        /// in the wrong fields; named arguments prevent that.
        /// </summary>
        public HubspotCompanyProperties(string  name = null, string label = null, string property_type = null, string updated_at = null, string created_at = null, string field_type = null, string description = null, string group_name = null, string created_user_id = null, string updated_user_id = null, string display_order = null, string calculated = null, string external_options = null, string is_archived = null, string has_unique_value = null, string hidden = null, string show_currency_symbol = null, string form_field = null, string hubspot_defined = null, string referenced_object_type = null, string metadata_archivable = null, string metadata_read_only_definition = null, string metadata_read_only_value = null, string metadata_read_only_options = null, string options = null, string option_label = null, string option_value = null, string option_description = null, string option_display_order = null, string option_hidden = null)
        {
            LogStructure = new HubspotCompanyPropertiesStructure { Name = name,Label = label,Property_type = property_type,Updated_at = updated_at,Created_at = created_at,Field_type = field_type,Description = description,Group_name = group_name,Created_user_id = created_user_id,Updated_user_id = updated_user_id,Display_order = display_order,Calculated = calculated,External_options = external_options,Is_archived = is_archived,Has_unique_value = has_unique_value,Hidden = hidden,Show_currency_symbol = show_currency_symbol,Form_field = form_field,Hubspot_defined = hubspot_defined,Referenced_object_type = referenced_object_type,Metadata_archivable = metadata_archivable,Metadata_read_only_definition = metadata_read_only_definition,Metadata_read_only_value = metadata_read_only_value,Metadata_read_only_options = metadata_read_only_options,Options = options,Option_label = option_label,Option_value = option_value,Option_description = option_description,Option_display_order = option_display_order,Option_hidden = option_hidden};
        }
        
        /// <summary>
        /// Set only by the constructors, but typed as the interface, so reading a field needs a
        /// cast to the nested type, whose setters remain public.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
