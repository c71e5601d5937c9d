/*
 * Holds dimension, entity code and entity name criteria as settable strings.
 */
namespace Dorlavex.Rebates.Handlers
{
    public class GetRulesQueryXmlsQueryCriteria
    {
        public string Dimension { get; set; }
        public string EntityCode { get; set; }
        public string EntityName { get; set; }
    }
}
