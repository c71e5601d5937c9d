/*
 * Packages one contact record as a log entry, with fifty-five string fields held in a nested
 * structure. The structure comes straight from the caller or is built by the constructor from
 * named arguments, and LogStructure keeps it. GetLogType and GetSource report two static values
 * shared by every instance, and PayloadToString gives the stored structure to
 * MetricsLogger.PayloadToString. Values pass through untouched: no parsing, trimming or checks
 * happen here.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotContact : INoOrganisationEventLog
    {
        /// <summary>
        /// Every field is a string, so dates, scores, flags and ids arrive in whatever form the
        /// caller used, and a field never set stays null. Several fields look alike in purpose,
        /// such as Created_at, Create_date, Updated_at and Last_modified_date, but the code treats
        /// them as independent and keeps each exactly as given.
        /// </summary>
        public class HubspotContactStructure : ILogStructure
        {
            public string Contact_id { get; set; }
            public string Created_at { get; set; }
            public string Updated_at { get; set; }
            public string Archived { get; set; }
            /// <summary>
            /// Holds a company id as plain text; nothing here checks it against any other record,
            /// so any id is stored as given.
            /// </summary>
            public string Associated_company_id { get; set; }
            public string Contact_dorlavex_role { get; set; }
            public string Contact_status { get; set; }
            public string Create_date { get; set; }
            public string Customer_score { get; set; }
            public string Disqualified_reason { get; set; }
            public string Email { get; set; }
            public string First_conversion_date { get; set; }
            public string First_conversion_event_name { get; set; }
            public string Firstname { get; set; }
            public string Hs_analytics_source { get; set; }
            public string Hs_analytics_source_data_one { get; set; }
            public string Hs_analytics_source_data_two { get; set; }
            public string Hs_email_domain { get; set; }
            public string Hs_email_opt_out { get; set; }
            public string Hs_lead_status { get; set; }
            public string Hs_object_id { get; set; }
            public string Hubspot_owner_id { get; set; }
            public string Job_role_form { get; set; }
            public string Job_title { get; set; }
            public string Last_modified_date { get; set; }
            public string Lastname { get; set; }
            public string Lead_source { get; set; }
            /// <summary>
            /// The Lead_status_became_ fields are separate strings, one per status. No ordering
            /// between their dates is enforced, so any mix of filled and null entries is accepted.
            /// </summary>
            public string Lead_status_became_a_lead_date { get; set; }
            public string Lead_status_became_a_mql_date { get; set; }
            public string Lead_status_became_attempting_to_engage { get; set; }
            public string Lead_status_became_nurture_date { get; set; }
            public string Lead_status_became_qualified_date { get; set; }
            public string Lead_status_became_unqualified_date { get; set; }
            public string Life_cycle_stage { get; set; }
            public string Mobile_phone { get; set; }
            public string Mql_conversion { get; set; }
            public string Mql_owner { get; set; }
            public string Name { get; set; }
            public string Nurture_reason { get; set; }
            public string Pho_bd_owner { get; set; }
            public string Pho_champion { get; set; }
            public string Pho_it_contact { get; set; }
            public string Pho_dorlavex_user { get; set; }
            public string Pho_power_user { get; set; }
            public string Pho_referral_source { get; set; }
            public string Pho_sponsor { get; set; }
            public string Phone { get; set; }
            public string Product { get; set; }
            public string Publisher { get; set; }
            public string Recent_conversion_date { get; set; }
            public string Recent_conversion_event_name { get; set; }
            public string Region { get; set; }
            public string Pho_pam { get; set; }
            public string Lead_score { get; set; }
            public string Master_lead_source_detail { get; set; }
        }

        /// <summary>
        /// Returns the static LogType as it stands when called, so reassigning that field changes
        /// the tag for every existing instance too.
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
        /// Static and not readonly: each is set once when the type is initialised, shared by all
        /// instances, and can be reassigned by any code that reaches it.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.HUBSPOT_CONTACT;
        public static string Source = "HubSpot";
        
        /// <summary>
        /// Uses the given structure object itself rather than a copy, so later edits through the
        /// caller's reference change what PayloadToString reports. A null argument is stored
        /// without complaint.
        /// </summary>
        public HubspotContact(HubspotContact.HubspotContactStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All fifty-five parameters are optional strings that default to null, so callers name
        /// just the fields they have. Positional calls are risky with this many same-typed
        /// parameters: an omitted or swapped argument still compiles and shifts values into
        /// neighbouring fields. For example, passing an email as the third argument fills
        /// Updated_at.
        /// </summary>
        public HubspotContact(string  contact_id = null, string created_at = null, string updated_at = null, string archived = null, string associated_company_id = null, string contact_dorlavex_role = null, string contact_status = null, string create_date = null, string customer_score = null, string disqualified_reason = null, string email = null, string first_conversion_date = null, string first_conversion_event_name = null, string firstname = null, string hs_analytics_source = null, string hs_analytics_source_data_one = null, string hs_analytics_source_data_two = null, string hs_email_domain = null, string hs_email_opt_out = null, string hs_lead_status = null, string hs_object_id = null, string hubspot_owner_id = null, string job_role_form = null, string job_title = null, string last_modified_date = null, string lastname = null, string lead_source = null, string lead_status_became_a_lead_date = null, string lead_status_became_a_mql_date = null, string lead_status_became_attempting_to_engage = null, string lead_status_became_nurture_date = null, string lead_status_became_qualified_date = null, string lead_status_became_unqualified_date = null, string life_cycle_stage = null, string mobile_phone = null, string mql_conversion = null, string mql_owner = null, string name = null, string nurture_reason = null, string pho_bd_owner = null, string pho_champion = null, string pho_it_contact = null, string pho_dorlavex_user = null, string pho_power_user = null, string pho_referral_source = null, string pho_sponsor = null, string phone = null, string product = null, string publisher = null, string recent_conversion_date = null, string recent_conversion_event_name = null, string region = null, string pho_pam = null, string lead_score = null, string master_lead_source_detail = null)
        {
            // Copies each argument into the property of matching name. A new field must be added
            // to the structure, the parameter list and this initialiser together.
            LogStructure = new HubspotContactStructure { Contact_id = contact_id,Created_at = created_at,Updated_at = updated_at,Archived = archived,Associated_company_id = associated_company_id,Contact_dorlavex_role = contact_dorlavex_role,Contact_status = contact_status,Create_date = create_date,Customer_score = customer_score,Disqualified_reason = disqualified_reason,Email = email,First_conversion_date = first_conversion_date,First_conversion_event_name = first_conversion_event_name,Firstname = firstname,Hs_analytics_source = hs_analytics_source,Hs_analytics_source_data_one = hs_analytics_source_data_one,Hs_analytics_source_data_two = hs_analytics_source_data_two,Hs_email_domain = hs_email_domain,Hs_email_opt_out = hs_email_opt_out,Hs_lead_status = hs_lead_status,Hs_object_id = hs_object_id,Hubspot_owner_id = hubspot_owner_id,Job_role_form = job_role_form,Job_title = job_title,Last_modified_date = last_modified_date,Lastname = lastname,Lead_source = lead_source,Lead_status_became_a_lead_date = lead_status_became_a_lead_date,Lead_status_became_a_mql_date = lead_status_became_a_mql_date,Lead_status_became_attempting_to_engage = lead_status_became_attempting_to_engage,Lead_status_became_nurture_date = lead_status_became_nurture_date,Lead_status_became_qualified_date = lead_status_became_qualified_date,Lead_status_became_unqualified_date = lead_status_became_unqualified_date,Life_cycle_stage = life_cycle_stage,Mobile_phone = mobile_phone,Mql_conversion = mql_conversion,Mql_owner = mql_owner,Name = name,Nurture_reason = nurture_reason,Pho_bd_owner = pho_bd_owner,Pho_champion = pho_champion,Pho_it_contact = pho_it_contact,Pho_dorlavex_user = pho_dorlavex_user,Pho_power_user = pho_power_user,Pho_referral_source = pho_referral_source,Pho_sponsor = pho_sponsor,Phone = phone,Product = product,Publisher = publisher,Recent_conversion_date = recent_conversion_date,Recent_conversion_event_name = recent_conversion_event_name,Region = region,Pho_pam = pho_pam,Lead_score = lead_score,Master_lead_source_detail = master_lead_source_detail};
        }
        
        /// <summary>
        /// Has no setter, so only the constructors assign it. The interface type hides the contact
        /// fields unless the value is cast back to HubspotContactStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            // Delegates entirely to MetricsLogger.PayloadToString; the text format is defined
            // there, and this class adds nothing to it.
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
