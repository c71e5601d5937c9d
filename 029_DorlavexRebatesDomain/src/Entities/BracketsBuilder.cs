/*
 * Collects draft bracket inputs, either copied from stored brackets or supplied by the caller, and
 * hands them to Bracket.Create for validation. The list must be set by FromExisting or
 * WithBrackets before AppendBracket or Build is used.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Rebates.Domain.Entities {
	public class BracketsBuilder {
		private IList<BracketInput> Brackets { get; set; }

		public static BracketsBuilder FromExisting(IList<Bracket> existingBrackets) {
			return new BracketsBuilder {
				Brackets = existingBrackets.Select(
					existing => new BracketInput {
						AmountFrom = existing.AmountFrom,
						AmountTo = existing.AmountTo,
						FixedAmount = existing.FixedAmount,
						Id = existing.Id,
						Percentage = existing.Percentage,
						PercentageGrowthFrom = existing.PercentageGrowthFrom,
						PercentageGrowthTo = existing.PercentageGrowthTo,
					}
				).ToList(),
			};
		}

		public Result<IList<Bracket>, IList<Error>> Build(int ruleId, BracketCalculationMethod? calculationMethod, CalculationType? calculationType, RebateType? type) {
			return Bracket.Create(Brackets, ruleId, calculationMethod, calculationType, type);
		}

		/// <summary>
		/// Keeps the caller's list itself, so later AppendBracket calls add to that same list.
		/// </summary>
		public BracketsBuilder WithBrackets(IList<BracketInput> brackets) {
			Brackets = brackets;

			return this;
		}
		
		internal BracketsBuilder AppendBracket(BracketInput bracket){
			Brackets.Add(bracket);

			return this;
		}

		/// <summary>
		/// Compares as sets, so order and duplicates are ignored, and Ids too through BracketInput
		/// equality.
		/// </summary>
		public static bool BracketsAreEqual(IEnumerable<Bracket> brackets, BracketsBuilder bracketsBuilder) {
			return new HashSet<BracketInput>(
				FromExisting(brackets.ToList()).Brackets
			).SetEquals(bracketsBuilder.Brackets);
		}
	}
}
