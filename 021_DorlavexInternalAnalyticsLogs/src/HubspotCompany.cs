/*
 * Carries a full snapshot of one company record, 107 string properties wide, as a log event tagged
 * with a company log type and a fixed source string. A caller either hands over a filled
 * HubspotCompanyStructure or passes any subset of the matching optional arguments, and the
 * constructor copies them into a new structure. From then on the instance holds that one
 * structure. GetLogType and GetSource report class-wide static values, and PayloadToString passes
 * the structure to MetricsLogger for rendering. No field is parsed, validated or related to
 * another here.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class HubspotCompany : INoOrganisationEventLog
	{
        /// <summary>
        /// Every property is a string, whatever its contents look like, and every one starts as
        /// null unless set. Dates, counts, amounts and flags are carried exactly as received, so
        /// any conversion or consistency check belongs to the code that reads the payload.
        /// </summary>
        public class HubspotCompanyStructure : ILogStructure
        {
            /// <summary>
            /// Company_id, Hs_object_id and Hubspot_owner_id are three unrelated strings; nothing
            /// here requires any of them to be set or to match each other.
            /// </summary>
            public string Company_id { get; set; }
            public string Created_at { get; set; }
            public string Updated_at { get; set; }
            /// <summary>
            /// Stored as text, so "false", "False" and an empty string are three distinct values
            /// here.
            /// </summary>
            public string Archived { get; set; }
            /// <summary>
            /// Create_date and Created_at are separate properties; setting one never fills the
            /// other.
            /// </summary>
            public string Create_date { get; set; }
            public string Domain { get; set; }
            public string Hs_last_modified_date { get; set; }
            public string Hs_object_id { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// The only Pho property written without an underscore, with constructor parameter
            /// phoDivision. Code that picks out these properties by a "Pho_" prefix will skip it.
            /// </summary>
            public string PhoDivision { get; set; }
            public string Pho_company_group { get; set; }
            public string Pho_customer_success_account_manager { get; set; }
            public string Parent_account { get; set; }
            public string Buying_group { get; set; }
            public string Partner { get; set; }
            /// <summary>
            /// Debtor_id and Pho_alternate_debtor_id are stored independently; neither is checked
            /// for uniqueness or against the other.
            /// </summary>
            public string Debtor_id { get; set; }
            public string Date_of_agreement { get; set; }
            public string Industry { get; set; }
            public string Country { get; set; }
            /// <summary>
            /// State, Region, City, Zip and Address are separate free-text parts; nothing checks
            /// that they belong together or to Country.
            /// </summary>
            public string State { get; set; }
            public string Region { get; set; }
            public string City { get; set; }
            public string Zip { get; set; }
            public string Address { get; set; }
            public string Last_review_date { get; set; }
            public string Next_review_date { get; set; }
            public string Contact_frequency { get; set; }
            public string Direct_indirect { get; set; }
            public string Pho_alternate_debtor_id { get; set; }
            public string Pho_health_check_account_id { get; set; }
            public string Pho_date_of_termination { get; set; }
            /// <summary>
            /// Text, not a number, so a value such as "1,000,000" is kept with its separators and
            /// any currency marks as given.
            /// </summary>
            public string Annual_revenue { get; set; }
            public string Pho_price_increase_yr_one { get; set; }
            public string Pho_price_increase_month { get; set; }
            public string Pho_price_increase_notification_date { get; set; }
            public string Dorlavex_size { get; set; }
            public string Dorlavex_industry { get; set; }
            public string Number_of_employees { get; set; }
            public string Company_type { get; set; }
            public string Publisher { get; set; }
            public string Product { get; set; }
            public string Association { get; set; }
            public string Phone { get; set; }
            public string Pho_service_provider { get; set; }
            public string Pho_partner_type { get; set; }
            public string Dorlavex_industry_type { get; set; }
            public string Business_intelligence_tool { get; set; }
            public string Hubspot_owner_id { get; set; }
            /// <summary>
            /// Lifecycle_stage and the Became_* dates that follow are set independently, so a
            /// record can carry a stage with no matching date or dates for stages it never reached.
            /// </summary>
            public string Lifecycle_stage { get; set; }
            public string Became_a_customer_date { get; set; }
            public string Became_a_evangelist_date { get; set; }
            public string Became_a_lead_date { get; set; }
            public string Became_a_mql_date { get; set; }
            public string Became_a_other_lifecycle_date { get; set; }
            public string Became_a_sql_date { get; set; }
            public string Became_a_subscriber_date { get; set; }
            public string Became_an_opportunity_date { get; set; }
            public string Pho_sales_account_manager { get; set; }
            public string Ops_account_manager { get; set; }
            public string Pho_site_license { get; set; }
            public string Hosted { get; set; }
            public string Pho_termination_period { get; set; }
            public string Year_end_month { get; set; }
            public string Website { get; set; }
            /// <summary>
            /// The four Pho_database_* properties are separate strings; no combination of them is
            /// required or excluded.
            /// </summary>
            public string Pho_database_purchasing { get; set; }
            public string Pho_database_sales { get; set; }
            public string Pho_database_finance { get; set; }
            public string Pho_database_inventory { get; set; }
            public string Pho_primary_buying_group { get; set; }
            public string Pho_on_stop { get; set; }
            public string Pho_version_application { get; set; }
            public string Pho_vacuum_version { get; set; }
            /// <summary>
            /// The Pho_*_user properties through Pho_xpress_user hold whatever text the caller
            /// passes, with no shared format enforced.
            /// </summary>
            public string Pho_crm_user { get; set; }
            public string Pho_professional_user { get; set; }
            public string Pho_rebates_user { get; set; }
            public string Pho_reporting_services_user { get; set; }
            public string Pho_web_pro_user { get; set; }
            public string Pho_xpress_user { get; set; }
            public string Pho_host_location { get; set; }
            /// <summary>
            /// Counts such as this and Hs_analytics_num_visits are strings. Ordinal comparison puts
            /// "9" after "10", so numeric sorting needs parsing first.
            /// </summary>
            public string Hs_analytics_num_page_views { get; set; }
            public string Hs_analytics_num_visits { get; set; }
            public string Hs_analytics_source { get; set; }
            /// <summary>
            /// The data_one and data_two suffixes are spelled out in both the properties and the
            /// constructor parameters.
            /// </summary>
            public string Hs_analytics_source_data_one { get; set; }
            public string Hs_analytics_source_data_two { get; set; }
            /// <summary>
            /// The first and last timestamps are independent strings, so nothing ensures the first
            /// is not after the last.
            /// </summary>
            public string Hs_analytics_first_timestamp { get; set; }
            public string Hs_analytics_last_timestamp { get; set; }
            public string Pho_data_owner { get; set; }
            /// <summary>
            /// The Dc_* comment and contact properties up to Dc_sponsor_email are free text; phone
            /// numbers and addresses are not format-checked.
            /// </summary>
            public string Dc_general_comment { get; set; }
            public string Dc_flag_comment { get; set; }
            public string Dc_ap_name { get; set; }
            public string Dc_ap_phone { get; set; }
            public string Dc_ap_email { get; set; }
            public string Dc_sponsor_name { get; set; }
            public string Dc_sponsor_phone { get; set; }
            public string Dc_sponsor_email { get; set; }
            public string Projects_eligible { get; set; }
            public string Share_with_anyone { get; set; }
            public string Pho_at_risk { get; set; }
            public string Timezone { get; set; }
            public string Pho_bd_owner { get; set; }
            public string Partner_cam { get; set; }
            /// <summary>
            /// Pho_termination_reason and Pho_termination_reason_dropdown are kept side by side
            /// with no rule tying one to the other or to Pho_date_of_termination.
            /// </summary>
            public string Pho_termination_reason { get; set; }
            public string Pho_termination_reason_dropdown { get; set; }
            public string Pho_additional_data_sources { get; set; }
            public string Pho_solutions_live { get; set; }
            public string Pho_pam { get; set; }
            /// <summary>
            /// The last property; the constructor's parameter list also ends with erp_validated,
            /// keeping the two lists in the same order.
            /// </summary>
            public string Erp_validated { get; set; }
        }
        /// <summary>
        /// Returns the shared static LogType, so every HubspotCompany reports the same type and a
        /// reassignment of that field affects them all.
        /// </summary>
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		/// <summary>
		/// Keeps the supplied reference rather than copying it. The caller can go on filling or
		/// changing that structure, and later payloads will show those changes.
		/// </summary>
		public HubspotCompany(HubspotCompanyStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// One optional string parameter per property, in the same order. Since all are strings, a
		/// positional call that misses one shifts every later value into the neighbouring property
		/// without a compiler error. Named arguments, such as new HubspotCompany(company_id: "42",
		/// name: "N"), avoid that, and the other 105 properties stay null.
		/// </summary>
		public HubspotCompany(string company_id = null, string created_at = null, string updated_at = null, string archived = null, string create_date = null, string domain = null, string hs_last_modified_date = null, string hs_object_id = null, string name = null, string phoDivision = null, string pho_company_group = null, string pho_customer_success_account_manager = null, string parent_account = null, string buying_group = null, string partner = null, string debtor_id = null, string date_of_agreement = null, string industry = null, string country = null, string state = null, string region = null, string city = null, string zip = null, string address = null, string last_review_date = null, string next_review_date = null, string contact_frequency = null, string direct_indirect = null, string pho_alternate_debtor_id = null, string pho_health_check_account_id = null, string pho_date_of_termination = null, string annual_revenue = null, string pho_price_increase_yr_one = null, string pho_price_increase_month = null, string pho_price_increase_notification_date = null, string dorlavex_size = null, string dorlavex_industry = null, string number_of_employees = null, string company_type = null, string publisher = null, string product = null, string association = null, string phone = null, string pho_service_provider = null, string pho_partner_type = null, string dorlavex_industry_type = null, string business_intelligence_tool = null, string hubspot_owner_id = null, string lifecycle_stage = null, string became_a_customer_date = null, string became_a_evangelist_date = null, string became_a_lead_date = null, string became_a_mql_date = null, string became_a_other_lifecycle_date = null, string became_a_sql_date = null, string became_a_subscriber_date = null, string became_an_opportunity_date = null, string pho_sales_account_manager = null, string ops_account_manager = null, string pho_site_license = null, string hosted = null, string pho_termination_period = null, string year_end_month = null, string website = null, string pho_database_purchasing = null, string pho_database_sales = null, string pho_database_finance = null, string pho_database_inventory = null, string pho_primary_buying_group = null, string pho_on_stop = null, string pho_version_application = null, string pho_vacuum_version = null, string pho_crm_user = null, string pho_professional_user = null, string pho_rebates_user = null, string pho_reporting_services_user = null, string pho_web_pro_user = null, string pho_xpress_user = null, string pho_host_location = null, string hs_analytics_num_page_views = null, string hs_analytics_num_visits = null, string hs_analytics_source = null, string hs_analytics_source_data_one = null, string hs_analytics_source_data_two = null, string hs_analytics_first_timestamp = null, string hs_analytics_last_timestamp = null, string pho_data_owner = null, string dc_general_comment = null, string dc_flag_comment = null, string dc_ap_name = null, string dc_ap_phone = null, string dc_ap_email = null, string dc_sponsor_name = null, string dc_sponsor_phone = null, string dc_sponsor_email = null, string projects_eligible = null, string share_with_anyone = null, string pho_at_risk = null, string timezone = null, string pho_bd_owner = null, string partner_cam = null, string pho_termination_reason = null, string pho_termination_reason_dropdown = null, string pho_additional_data_sources = null, string pho_solutions_live = null, string pho_pam = null, string erp_validated = null)
		{
			// The object initializer copies each argument into its same-named property after the
			// parameterless constructor runs. An omitted argument and an explicit null both end as
			// null, so the two cases cannot be told apart afterwards.
			LogStructure = new HubspotCompanyStructure
			{
				Company_id = company_id,
                Created_at = created_at,
                Updated_at = updated_at,
                Archived = archived,
                Create_date = create_date,
                Domain = domain,
                Hs_last_modified_date = hs_last_modified_date,
                Hs_object_id = hs_object_id,
                Name = name,
                PhoDivision = phoDivision,
                Pho_company_group = pho_company_group,
                Pho_customer_success_account_manager = pho_customer_success_account_manager,
                Parent_account = parent_account,
                Buying_group = buying_group,
                Partner = partner,
                Debtor_id = debtor_id,
                Date_of_agreement = date_of_agreement,
                Industry = industry,
                Country = country,
                State = state,
                Region = region,
                City = city,
                Zip = zip,
                Address = address,
                Last_review_date = last_review_date,
                Next_review_date = next_review_date,
                Contact_frequency = contact_frequency,
                Direct_indirect = direct_indirect,
                Pho_alternate_debtor_id = pho_alternate_debtor_id,
                Pho_health_check_account_id = pho_health_check_account_id,
                Pho_date_of_termination = pho_date_of_termination,
                Annual_revenue = annual_revenue,
                Pho_price_increase_yr_one = pho_price_increase_yr_one,
                Pho_price_increase_month = pho_price_increase_month,
                Pho_price_increase_notification_date = pho_price_increase_notification_date,
                Dorlavex_size = dorlavex_size,
                Dorlavex_industry = dorlavex_industry,
                Number_of_employees = number_of_employees,
                Company_type = company_type,
                Publisher = publisher,
                Product = product,
                Association = association,
                Phone = phone,
                Pho_service_provider = pho_service_provider,
                Pho_partner_type = pho_partner_type,
                Dorlavex_industry_type = dorlavex_industry_type,
                Business_intelligence_tool = business_intelligence_tool,
                Hubspot_owner_id = hubspot_owner_id,
                Lifecycle_stage = lifecycle_stage,
                Became_a_customer_date = became_a_customer_date,
                Became_a_evangelist_date = became_a_evangelist_date,
                Became_a_lead_date = became_a_lead_date,
                Became_a_mql_date = became_a_mql_date,
                Became_a_other_lifecycle_date = became_a_other_lifecycle_date,
                Became_a_sql_date = became_a_sql_date,
                Became_a_subscriber_date = became_a_subscriber_date,
                Became_an_opportunity_date = became_an_opportunity_date,
                Pho_sales_account_manager = pho_sales_account_manager,
                Ops_account_manager = ops_account_manager,
                Pho_site_license = pho_site_license,
                Hosted = hosted,
                Pho_termination_period = pho_termination_period,
                Year_end_month = year_end_month,
                Website = website,
                Pho_database_purchasing = pho_database_purchasing,
                Pho_database_sales = pho_database_sales,
                Pho_database_finance = pho_database_finance,
                Pho_database_inventory = pho_database_inventory,
                Pho_primary_buying_group = pho_primary_buying_group,
                Pho_on_stop = pho_on_stop,
                Pho_version_application = pho_version_application,
                Pho_vacuum_version = pho_vacuum_version,
                Pho_crm_user = pho_crm_user,
                Pho_professional_user = pho_professional_user,
                Pho_rebates_user = pho_rebates_user,
                Pho_reporting_services_user = pho_reporting_services_user,
                Pho_web_pro_user = pho_web_pro_user,
                Pho_xpress_user = pho_xpress_user,
                Pho_host_location = pho_host_location,
                Hs_analytics_num_page_views = hs_analytics_num_page_views,
                Hs_analytics_num_visits = hs_analytics_num_visits,
                Hs_analytics_source = hs_analytics_source,
                Hs_analytics_source_data_one = hs_analytics_source_data_one,
                Hs_analytics_source_data_two = hs_analytics_source_data_two,
                Hs_analytics_first_timestamp = hs_analytics_first_timestamp,
                Hs_analytics_last_timestamp = hs_analytics_last_timestamp,
                Pho_data_owner = pho_data_owner,
                Dc_general_comment = dc_general_comment,
                Dc_flag_comment = dc_flag_comment,
                Dc_ap_name = dc_ap_name,
                Dc_ap_phone = dc_ap_phone,
                Dc_ap_email = dc_ap_email,
                Dc_sponsor_name = dc_sponsor_name,
                Dc_sponsor_phone = dc_sponsor_phone,
                Dc_sponsor_email = dc_sponsor_email,
                Projects_eligible = projects_eligible,
                Share_with_anyone = share_with_anyone,
                Pho_at_risk = pho_at_risk,
                Timezone = timezone,
                Pho_bd_owner = pho_bd_owner,
                Partner_cam = partner_cam,
                Pho_termination_reason = pho_termination_reason,
                Pho_termination_reason_dropdown = pho_termination_reason_dropdown,
                Pho_additional_data_sources = pho_additional_data_sources,
                Pho_solutions_live = pho_solutions_live,
                Pho_pam = pho_pam,
                Erp_validated = erp_validated,
			};
		}

		/// <summary>
		/// Set only by the constructors and exposed as the interface, so readers must cast to
		/// HubspotCompanyStructure to reach any of the fields.
		/// </summary>
		public ILogStructure LogStructure { get; }

		/// <summary>
		/// Returns MetricsLogger's rendering of the whole structure unchanged, with all properties
		/// passed along, including any left null.
		/// </summary>
		public string PayloadToString()
		{
			return MetricsLogger.PayloadToString(LogStructure);
		}

		/// <summary>
		/// LogType and Source are static and not readonly, so both hold one value per class that
		/// any code may reassign for all instances.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.HUBSPOT_COMPANY;
		public static string Source = "HubSpot";
	}
}
