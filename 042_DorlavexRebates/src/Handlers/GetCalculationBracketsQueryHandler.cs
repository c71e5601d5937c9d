/*
 * Converts rebate bracket detail rows into calculation brackets. Absolute-value brackets keep
 * their From and To amounts as they are, while growth percentages are turned into absolute bounds
 * around the previous period's basis total.
 */
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Handlers
{
    public class GetCalculationBracketsQueryHandler : IQueryHandler<GetCalculationBracketsQuery, IEnumerable<CalculationBracket>>
    {
        public IEnumerable<CalculationBracket> Handle(GetCalculationBracketsQuery query)
        {
            var isGrowth = query.CalculationType != BracketCalculationType.AbsoluteValue;

            // Every type other than AbsoluteValue counts as growth, and growth needs the
            // previous-period total as its base.
            if (isGrowth && query.GrowthPreviousPeriodBracketBasisTotal == null)
            {
                throw new ArgumentException("PreviousPeriodBracketBasisTotal must be provided for non-absolute calculation types");
            }

            // The check above runs eagerly, but Select is deferred, so the conversion itself runs
            // each time the returned sequence is enumerated.
            return query.Brackets.Select(bracket => new CalculationBracket()
            {
                ID = bracket.ID,
                From = isGrowth ?
                    ConvertFromGrowthPercentage(query.GrowthPreviousPeriodBracketBasisTotal!.Value, bracket.PercentageGrowthFrom) :
                    bracket.BracketFromAmount,
                To = isGrowth ?
                    ConvertFromGrowthPercentage(query.GrowthPreviousPeriodBracketBasisTotal!.Value, bracket.PercentageGrowthTo) :
                    bracket.BracketToAmount,
                FixedAmount = bracket.BracketFixedAmount,
                Percentage = bracket.BracketPercentage
            });
        }

        private static decimal? ConvertFromGrowthPercentage(decimal baseValue, decimal? percentage)
        {
            if (percentage == null)
            {
                return null;
            }

            // Growth is applied to the absolute base, so a positive percentage always moves the
            // bound upward: base 1000 at 10 gives 1100, and base -1000 at 10 gives -900.
            // Math.Round then rounds to whole units with banker's rounding, so 1002.5 becomes
            // 1002.
            var result = baseValue + Math.Abs(baseValue) * percentage.Value / 100M;

            return Math.Round(result, 0);
        }
    }
}
