/*
 * Licence settings. The nullable CRM and Rebates flags allow a null value besides true and false.
 */
namespace Dorlavex.Models.API
{
    public class ApiUserLicence
    {
        public bool? CRM { get; set; }
        public string Dorlavex { get; set; }
        public bool? Rebates { get; set; }
    }
}
