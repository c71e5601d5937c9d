namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    /// <summary>Represents a level of summarisation and also describes which QuantaSummary is referenced by this Source.</summary>
    internal enum SummarisationLevel
    {
        /// <summary>The value is not available or has not been assigned.</summary>
        None,

        /// <summary>The source is a PeriodSummary and only has PeriodType dimension, responsible for QuantaA.</summary>
        PeriodType,

        /// <summary>
        /// The source is a PeriodSummaryMTD which will be joined with a PeriodSummary of type PeriodType and therefore has all quanta:
        /// QuantaA and QuantaB.
        /// </summary>
        PeriodTypeAndDimensions
    }
}
