/*
 * Input for a query that returns one calculation result per cumulative period. It carries the
 * brackets, the current and parent period transactions, and the measure names used for percentage,
 * quantity and bracket basis.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers
{
    public class GetChildNonProRataCalculationResultsQuery : IQuery<Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        /// <summary>
        /// Reference properties default to null! and must be set at initialization to hold real
        /// values.
        /// </summary>
        public IEnumerable<CalculationBracket> Brackets { get; init; } = null!;
        public Dictionary<CumulativePeriod, CumulativePeriodTransactions> Periods { get; init; } = null!;
        public Dictionary<CumulativePeriod, CumulativePeriodTransactions> ParentPeriods { get; init; } = null!;
        public bool IsRetrospective { get; init; }
        public string PercentageMeasure { get; init; } = null!;
        public string QuantityMeasure { get; init; } = null!;
        public string BracketBasisMeasure { get; init; } = null!;
        public byte CalculationPrecision { get; set; }
    }
}
