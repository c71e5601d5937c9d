/*
 * Carries the inputs for a fixed-value calculation: one bracket, the cumulative periods with their
 * transactions, and the measure names used as bracket basis, value and quantity.
 */
using Shared.CQS;
using System.Collections.Generic;
using Dorlavex.Rebates.Models;
using Dorlavex.Rebates.Domain.Entities;
using Shared.Extensions;

namespace Dorlavex.Rebates.Handlers
{
    public class GetCalculationResultForFixedValueQuery : IQuery<Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        public CalculationBracket Bracket { get; init; }

        public Dictionary<CumulativePeriod, CumulativePeriodTransactions> Periods { get; init; }

        public string BracketBasis { get; init; }

        public string ValueMeasure { get; init; }

        public string QuantityMeasure { get; init; }

        /// <summary>
        /// Number of decimal places that each transaction's fixed share is rounded to.
        /// </summary>
        public int CalculationPrecision { get; init; }
        public ISet<string> Scalars { get; set; }
    }
}
