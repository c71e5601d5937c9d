/*
 * Holds the query XML produced by total-mode customisation.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryCustomiser
{
    internal class TotalModeQueryCustomiserResult
    {
        public Dorlavex.QueryModels.QueryXml QueryXml { get; set; }
    }
}
