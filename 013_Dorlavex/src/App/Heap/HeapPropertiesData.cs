/*
 * Carries per-user values for JSON, each property written under the snake_case key in its
 * JsonProperty attribute; HeapUtils.GetHeapProperties fills every field with a string, mostly
 * lowercase "true" or "false".
 */
using Newtonsoft.Json;

namespace Dorlavex.App.Heap
{
    public class HeapPropertiesData
    {
        [JsonProperty("dorlavex_employee")]
        public string DorlavexEmployee { get; set; }
        [JsonProperty("dorlavex_super_user")]
        public string DorlavexSuperUser { get; set; }
        [JsonProperty("organisation")]
        public string Organisation { get; set; }
        [JsonProperty("sub_domain")]
        public string SubDomain { get; set; }
        [JsonProperty("special_account_id")]
        public string SpecialAccountId { get; set; }
        [JsonProperty("privileged_user")]
        public string PrivilegedUser { get; set; }
        [JsonProperty("admin_user")]
        public string AdminUser { get; set; }
        [JsonProperty("fs_admin_user")]
        public string FSAdminUser { get; set; }
        /// <summary>
        /// The JSON keys spell license_ while the C# properties spell Licence; renaming a property
        /// leaves the emitted key unchanged, but editing the attribute changes the JSON.
        /// </summary>
        [JsonProperty("license_rebates")]
        public string LicenceRebates { get; set; }
        [JsonProperty("license_fs")]
        public string LicenceFs { get; set; }
        [JsonProperty("license_bnf")]
        public string LicenceBnf { get; set; }
        [JsonProperty("license_crm")]
        public string LicenceCrm { get; set; }
        [JsonProperty("license_type")]
        public string LicenceType { get; set; }
    }
}
