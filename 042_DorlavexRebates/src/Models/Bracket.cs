/*
 * Holds one rebate bracket (amount range, fixed amount, percentage, growth range) and compares
 * brackets by value. Equality and hashing use only the six nullable decimal values and ignore ID
 * and RebateID, so the same bracket stored under different IDs or rebates counts as equal.
 */
using System;

namespace Dorlavex.Rebates.Models
{
    public class Bracket : IEquatable<Bracket>
    {
        public decimal? AmountFrom { get; set; }

        public decimal? AmountTo { get; set; }

        public decimal? FixedAmount { get; set; }

        public int ID { get; set; }

        public decimal? Percentage { get; set; }

        public decimal? PercentageGrowthFrom { get; set; }

        public decimal? PercentageGrowthTo { get; set; }

        public int RebateID { get; set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as Bracket);
        }

        public bool Equals(Bracket b)
        {
            if (b is null)
            {
                return false;
            }

            if (ReferenceEquals(this, b))
            {
                return true;
            }

            // An exact runtime-type match is required, so a subclass instance never equals a plain
            // Bracket with the same values.
            if (GetType() != b.GetType())
            {
                return false;
            }

            // Lifted nullable comparison: null equals null, null never equals a value, and 1.0m
            // equals 1.00m.
            return AmountFrom == b.AmountFrom && AmountTo == b.AmountTo && FixedAmount == b.FixedAmount && Percentage == b.Percentage && PercentageGrowthFrom == b.PercentageGrowthFrom && PercentageGrowthTo == b.PercentageGrowthTo;
        }

        public override int GetHashCode()
        {
            // Must combine the same fields that Equals compares, or equal brackets could hash
            // differently in sets and dictionaries.
            return HashCode.Combine(AmountFrom, AmountTo, FixedAmount, Percentage, PercentageGrowthFrom, PercentageGrowthTo);
        }

        public static bool operator ==(Bracket lhs, Bracket rhs)
        {
            // A null left side is equal only to a null right side.
            if (lhs is null)
            {
                return rhs is null;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(Bracket lhs, Bracket rhs)
        {
            return !(lhs == rhs);
        }
    }
}
