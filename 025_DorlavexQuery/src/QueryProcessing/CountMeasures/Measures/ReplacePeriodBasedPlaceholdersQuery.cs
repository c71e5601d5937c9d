/*
 * Carries the text whose period tokens ReplacePeriodBasedPlaceholders should fill.
 */
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Measures
{
    internal class ReplacePeriodBasedPlaceholdersQuery : IQuery<string>
    {
        public string StringWithPotentialPlaceholders { get; set; }
    }
}
