/*
 * Holds one draft bracket as given to Bracket.Create. Every field is nullable, so missing bounds
 * and values can be reported rather than defaulted.
 */
using System;

namespace Dorlavex.Rebates.Domain.Entities {
	public class BracketInput {
		public decimal? AmountFrom { get; set; }
		
		public decimal? AmountTo { get; set; }
		
		public decimal? FixedAmount { get; set; }
		
		public int? Id { get; set; }
		
		public decimal? Percentage { get; set; }
		
		public decimal? PercentageGrowthFrom { get; set; }
		
		public decimal? PercentageGrowthTo { get; set; }

		/// <summary>
		/// Id is left out, so an edited draft equals its stored bracket when the numbers match.
		/// BracketsBuilder.BracketsAreEqual relies on this through a HashSet.
		/// </summary>
		protected bool Equals(BracketInput other) {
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

			return Equals((BracketInput)obj);
		}

		public override int GetHashCode() {
			return HashCode.Combine(AmountFrom, AmountTo, FixedAmount, Percentage, PercentageGrowthFrom, PercentageGrowthTo);
		}
	}
}
