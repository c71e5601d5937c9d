/*
 * Carries the inputs for a pro-rata rebate calculation that returns one result per cumulative
 * period: child and parent periods, measure names, brackets and retrospective settings, each set
 * once through init accessors.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers
{
    public class GetProRataCalculationResultsQuery : IQuery<Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        /// <summary>
        /// Reference properties start as null behind null!, so each must be supplied in the object
        /// initializer; nothing here checks them.
        /// </summary>
        public Dictionary<CumulativePeriod, CumulativePeriodTransactions> Periods { get; init; } = null!;
        public Dictionary<CumulativePeriod, CumulativePeriodTransactions> ParentPeriods { get; init; } = null!;
        public BracketCalculationMethod CalculationMethod { get; init; }
        public string QuantityMeasure { get; init; } = null!;
        public string ValueMeasure { get; init; } = null!;
        public IEnumerable<CalculationBracket> Brackets { get; init; } = null!;
        public string BracketBasis { get; init; } = null!;
        public ISet<string> Scalars { get; init; } = null!;
        public int CalculationPrecision { get; init; }
        public CalendarData SeasonalCalendar { get; init; } = null!;
        public decimal RetrospectiveThreshold { get; init; }
        public RetrospectiveType RetrospectiveType { get; init; }
    }
}
