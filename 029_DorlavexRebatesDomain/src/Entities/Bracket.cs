/*
 * Validates a rule's draft bracket inputs and, when every check passes, turns them into Bracket
 * entities tied to the rule. Create is the single entry point. It rejects any brackets on a child
 * rule, then runs the per-bracket checks (numeric bounds, fields required by the calculation
 * method, From below To) on each input. Only when none of those fail does it check that the
 * brackets chain into one contiguous set. Errors are gathered rather than thrown, so a caller gets
 * every per-bracket problem at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Rebates.Domain.Entities {
	public class Bracket {
		public static Result<IList<Bracket>, IList<Error>> Create(
			IList<BracketInput> draftBrackets,
			int ruleId,
			BracketCalculationMethod? calculationMethod,
			CalculationType? calculationType,
			RebateType? type
		) {
			// A rule id of 0 means the rule is not yet stored, so errors carry a null id instead
			// of 0, while the new Bracket entities still get the raw ruleId.
			var id = ruleId == default ? (int?)null : ruleId;
			var resultErrors = ImmutableList.CreateBuilder<Error>();

			// Child rules may not own brackets: one error is returned at once and no other check
			// runs. An empty list on a child rule passes.
			if (draftBrackets.Count > 0 && type == RebateType.Child) {
				resultErrors.Add(Errors.Rule.ChildCannotHaveBracketField("Brackets", ruleId));
				return resultErrors.ToImmutable();
			}

			for (var i = 0; i < draftBrackets.Count; i++) {
				resultErrors.AddRange(ValidateBracket(draftBrackets[i], i, calculationMethod, calculationType, id));
			}

			// The set check runs only when every bracket passed on its own, so a contiguity error
			// never appears beside per-bracket errors. An empty input passes both stages and
			// yields an empty list.
			if (!resultErrors.Any()) {
				resultErrors.AddRange(ValidateBracketSet(id, draftBrackets.ToList(), calculationType));
			}

			if (resultErrors.Any()) {
				return resultErrors.ToImmutable();
			}

			// The input Id is not copied, so each new Bracket keeps Id 0.
			return draftBrackets.Select(
				bracket => new Bracket {
					AmountFrom = bracket.AmountFrom,
					AmountTo = bracket.AmountTo,
					PercentageGrowthFrom = bracket.PercentageGrowthFrom,
					PercentageGrowthTo = bracket.PercentageGrowthTo,
					FixedAmount = bracket.FixedAmount,
					Percentage = bracket.Percentage,
					RuleId = ruleId
				}
			).ToList();
		}

		private static ImmutableList<Error>.Builder ValidateBracket(
			BracketInput bracketInput,
			int bracketIndex,
			BracketCalculationMethod? calculationMethod,
			CalculationType? calculationType,
			int? ruleId
		) {
			var resultErrors = ImmutableList.CreateBuilder<Error>();			

			resultErrors.AddRange(CheckForOverflows(bracketInput, bracketIndex, ruleId));

			// A null method, or one in neither group, requires neither FixedAmount nor Percentage.
			if (calculationMethod is BracketCalculationMethod.Tiered or BracketCalculationMethod.AsProgressive or BracketCalculationMethod.FixedValue) {
				if (!bracketInput.FixedAmount.HasValue) {
					resultErrors.Add(Errors.Rule.FixedAmountBracketMustHaveFixedAmount(ruleId, bracketIndex));
				}
			}

			if (calculationMethod is BracketCalculationMethod.Percentage or BracketCalculationMethod.FixedAmountPlusPercentage) {
				if (!bracketInput.Percentage.HasValue) {
					resultErrors.Add(Errors.Rule.PercentageBracketMustHavePercentage(ruleId, bracketIndex));
				}
			}

			if (calculationType is CalculationType.Absolute) {
				// A lifted comparison with a null side is false, so open-ended brackets are never
				// flagged here. Equal bounds are an error, e.g. From 100, To 100.
				if (bracketInput.AmountFrom >= bracketInput.AmountTo && bracketInput.AmountFrom.HasValue && bracketInput.AmountTo.HasValue) {
					resultErrors.Add(Errors.Rule.AbsoluteBracketFromLargerThanTo(ruleId, bracketIndex));
				}
			}

			if (calculationType is CalculationType.Growth) {
				if (bracketInput.PercentageGrowthFrom >= bracketInput.PercentageGrowthTo && bracketInput.PercentageGrowthFrom.HasValue && bracketInput.PercentageGrowthTo.HasValue) {
					resultErrors.Add(Errors.Rule.GrowthBracketFromLargerThanTo(ruleId, bracketIndex));
				}
			}

			return resultErrors;
		}

		private static ImmutableList<Error>.Builder ValidateBracketSet(int? id, IList<BracketInput> brackets, CalculationType? calculationType) {
			var resultErrors = ImmutableList.CreateBuilder<Error>();

			if (!brackets.Any()) {
				return resultErrors;
			}

			// Absolute rules chain on AmountFrom/AmountTo; any other type, null included, chains
			// on the growth bounds. OrderBy puts null From values first, so an open lower bracket
			// starts the chain.
			var bracketList = brackets.OrderBy(
				b => calculationType is CalculationType.Absolute ? b.AmountFrom : b.PercentageGrowthFrom
			).ToList();
			
			var previousBracket = bracketList.First();
			bracketList.Remove(previousBracket);

			// Each step takes the bracket whose From equals the current To. For 0–100, 100–200,
			// 200–open all three are used up; for 0–100, 150–200 nothing starts at 100 and one
			// bracket is left.
			while (bracketList.Any()) {
				// An open To ends the walk, so any bracket still left after an open-ended one
				// counts as outside the set.
				if (calculationType is CalculationType.Absolute ? (!previousBracket.AmountTo.HasValue) : (!previousBracket.PercentageGrowthTo.HasValue)) {
					break;
				}

				var nextBracket = bracketList.FirstOrDefault(
					bracket => calculationType is CalculationType.Absolute
						? bracket.AmountFrom == previousBracket.AmountTo
						: bracket.PercentageGrowthFrom == previousBracket.PercentageGrowthTo
				);

				if (nextBracket is null) {
					break;
				}
				
				previousBracket = nextBracket;
				bracketList.Remove(nextBracket);
			}

			// Leftovers mean a gap, an overlap, a duplicate From or a bracket after an open end;
			// one error covers the whole set.
			if (bracketList.Any() && !resultErrors.Any()) {
				resultErrors.Add(Errors.Rule.BracketsMustFormSet(id));
			}
			
			return resultErrors;
		}

		/// <summary>
		/// Each bound is symmetric: a value above the maximum or below its negative is flagged.
		/// Null fields never are, because lifted comparisons with null are false. The error path
		/// names the field by bracket index.
		/// </summary>
		private static ImmutableList<Error>.Builder CheckForOverflows(BracketInput bracket, int bracketIndex, int? ruleId) {
			var resultErrors = ImmutableList.CreateBuilder<Error>();
			var amountMax = Errors.General.GetMaxDecimal(18, 2);
			var percentageGrowthMax = Errors.General.GetMaxDecimal(18, 2);
			var percentageMax = Errors.General.GetMaxDecimal(13, 10);
			var growthMax = Errors.General.GetMaxDecimal(13, 10);
			var growthMin = Errors.General.GetMaxDecimal(13, 10);
			var fixedAmountMax = Errors.General.GetMaxDecimal(18, 4);

			if (bracket.AmountFrom > amountMax || bracket.AmountFrom < amountMax * -1) {
				resultErrors.Add(Errors.General.NumericOverflow(amountMax, $"Brackets[{bracketIndex}].AmountFrom", ruleId));
			}

			if (bracket.AmountTo > percentageGrowthMax || bracket.AmountTo < percentageGrowthMax * -1) {
				resultErrors.Add(Errors.General.NumericOverflow(percentageGrowthMax, $"Brackets[{bracketIndex}].AmountTo", ruleId));
			}

			if (bracket.Percentage > percentageMax || bracket.Percentage < percentageMax * -1) {
				resultErrors.Add(Errors.General.NumericOverflow(percentageMax, $"Brackets[{bracketIndex}].Percentage", ruleId));
			}
			
			if (bracket.FixedAmount > fixedAmountMax || bracket.FixedAmount < fixedAmountMax * -1) {
				resultErrors.Add(Errors.General.NumericOverflow(fixedAmountMax, $"Brackets[{bracketIndex}].FixedAmount", ruleId));
			}
			
			if (bracket.PercentageGrowthFrom > growthMax || bracket.PercentageGrowthFrom < growthMax * -1) {
				resultErrors.Add(Errors.General.NumericOverflow(growthMax, $"Brackets[{bracketIndex}].PercentageGrowthFrom", ruleId));
			}

			if (bracket.PercentageGrowthTo > growthMin || bracket.PercentageGrowthTo < growthMin * -1) {
				resultErrors.Add(Errors.General.NumericOverflow(growthMin, $"Brackets[{bracketIndex}].PercentageGrowthTo", ruleId));
			}

			return resultErrors;
		}
		
		public decimal? AmountFrom { get; set; }
		public decimal? AmountTo { get; set; }
		public decimal? FixedAmount { get; set; }
		public int Id { get; set; }
		public decimal? Percentage { get; set; }
		public decimal? PercentageGrowthFrom { get; set; }
		public decimal? PercentageGrowthTo { get; set; }
		public int RuleId { get; set; }

		/// <summary>
		/// Id and RuleId are ignored, so a stored bracket equals a new one with the same bounds and
		/// values; GetHashCode uses the same six fields.
		/// </summary>
		public bool Equals(Bracket other) {
			if (ReferenceEquals(null, other)) {
				return false;
			}

			if (ReferenceEquals(this, other)) {
				return true;
			}

			return AmountFrom == other.AmountFrom &&
				   AmountTo == other.AmountTo &&
				   FixedAmount == other.FixedAmount &&
				   Percentage == other.Percentage &&
				   PercentageGrowthFrom == other.PercentageGrowthFrom &&
				   PercentageGrowthTo == other.PercentageGrowthTo;
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) {
				return false;
			}

			if (ReferenceEquals(this, obj)) {
				return true;
			}

			if (obj.GetType() != GetType()) {
				return false;
			}

			return Equals((Bracket)obj);
		}

		public override int GetHashCode() {
			return HashCode.Combine(AmountFrom, AmountTo, FixedAmount, Percentage, PercentageGrowthFrom, PercentageGrowthTo);
		}
	}
}
