namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryCustomiser
{
    internal class TotalModeQueryCustomiserResult
    {
        public Dorlavex.QueryModels.QueryXml.Query QueryXml { get; set; }
    }
}
