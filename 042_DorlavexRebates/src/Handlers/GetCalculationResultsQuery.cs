/*
 * Carries everything a full bracket calculation needs: the per-period transactions, the basis,
 * value and quantity measure names, the brackets and calculation method, the output precision, and
 * the retrospective settings with their threshold and type.
 */
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Handlers
{
    public class GetCalculationResultsQuery : IQuery<Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        public Dictionary<CumulativePeriod, CumulativePeriodTransactions> Periods { get; init; }

        public string BracketBasis { get; init; }

        public BracketCalculationMethod CalculationMethod { get; init; }

        public string QuantityMeasure { get; init; }

        public string ValueMeasure { get; init; }

        public IEnumerable<CalculationBracket> Brackets { get; init; }

        public bool Retrospective { get; init; }

        public ISet<string> Scalars { get; init; }

        public int CalculationPrecision { get; init; }
        public decimal RetrospectiveThreshold { get; init; }
        public RetrospectiveType RetrospectiveType { get; init; }
    }
}
