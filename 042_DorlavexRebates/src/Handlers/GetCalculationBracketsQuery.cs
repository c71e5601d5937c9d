/*
 * Carries the inputs for building calculation brackets: the calculation type, the previous-period
 * basis total that growth types require, and the bracket detail rows to convert.
 */
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Handlers
{
    public class GetCalculationBracketsQuery : IQuery<IEnumerable<CalculationBracket>>
    {
        public BracketCalculationType CalculationType { get; set; }

        public decimal? GrowthPreviousPeriodBracketBasisTotal { get; set; }

        public IEnumerable<RBTBracketDetail> Brackets { get; set; }
    }
}
