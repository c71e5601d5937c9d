/*
 * String key and value pair, used in SqlLookupValues.Rows and in the CustomisationConfiguration
 * lists.
 */
namespace Dorlavex.CRM.Models
{
    public class SqlLookupValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
