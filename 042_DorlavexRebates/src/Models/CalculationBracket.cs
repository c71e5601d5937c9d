/*
 * Models one calculation bracket, a range from From to To in which a null bound is open, together
 * with the arithmetic that places cumulative amounts in it. GetUsableAmount decides how much of an
 * unallocated amount fits before the bracket edge or a retrospective threshold, and
 * CoversCumulativeAmount tests membership. Brackets sort by From. AddCoveringBrackets appends
 * generated open-ended brackets below the lowest From and above the highest To.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Models;

public class CalculationBracket : IComparable<CalculationBracket>, IComparable
{
    public int ID { get; set; }

    public decimal? From { get; set; }

    public decimal? To { get; set; }

    public decimal? FixedAmount { get; set; }

    public decimal? Percentage { get; set; }

    public bool IsGenerated { get; set; }

    /// <summary>
    /// For a positive unallocated amount the result is capped at the room left below To; otherwise
    /// it is limited to the room left above From. For example, bracket 0–1000 with cumulative 800
    /// and unallocated 500 gives min(200, 500) = 200, and From 500 with cumulative 800 and
    /// unallocated -500 gives max(-300, -500) = -300.
    /// </summary>
    public decimal GetUsableAmount(decimal cumulativeAmount, decimal unallocatedAmount, decimal transactionAmount, decimal retrospectiveThreshold, CalculationBracket currentBracket)
    {
        var usableAmount = unallocatedAmount > 0
            ? To.HasValue ? Math.Min(To.Value - cumulativeAmount, unallocatedAmount) : unallocatedAmount
            : From.HasValue ? Math.Max(From.Value - cumulativeAmount, unallocatedAmount) : unallocatedAmount;

        // For non-negative transactions, a threshold lying strictly between the running total and
        // that total plus the unallocated amount shortens the result so it reaches exactly the
        // threshold. This applies only when currentBracket, not this bracket, has no To or ends
        // above the threshold. For example, cumulative 800, unallocated 500 and threshold 900 give
        // 100.
        if (transactionAmount >= 0)
        {
            if (retrospectiveThreshold > cumulativeAmount &&
                retrospectiveThreshold < cumulativeAmount + unallocatedAmount)
                if (!currentBracket.To.HasValue || retrospectiveThreshold < currentBracket.To.Value)
                    usableAmount = retrospectiveThreshold - cumulativeAmount;
        }
        else if (retrospectiveThreshold < cumulativeAmount &&
                 retrospectiveThreshold > cumulativeAmount + unallocatedAmount)
        {
            // This is the negative-transaction mirror: the threshold must lie strictly between the
            // running total and the lower total, and above currentBracket's From if it has one.
            if (!currentBracket.From.HasValue || retrospectiveThreshold > currentBracket.From.Value)
                usableAmount = retrospectiveThreshold - cumulativeAmount;
        }

        return usableAmount;
    }

    /// <summary>
    /// Positive amounts use the half-open range From &lt;= amount &lt; To, and negative ones use
    /// From &lt; amount &lt;= To. With brackets 0–1000 and 1000–5000, an amount of 1000 falls in
    /// the upper bracket when positive and in the lower one when negative.
    /// </summary>
    public bool CoversCumulativeAmount(decimal cumulativeAmount, bool negative = false)
    {
        return !negative ? IsBracketFromLessThanOrEqualToAmount(From, cumulativeAmount) && IsBracketToMoreThanAmount(To, cumulativeAmount)
            : IsBracketFromLessThanAmount(From, cumulativeAmount) && IsBracketToMoreThanOrEqualToAmount(To, cumulativeAmount);
    }

    private static bool IsBracketFromLessThanAmount(decimal? from, decimal cumulativeAmount)
    {
        return from == null || from < cumulativeAmount;
    }

    private static bool IsBracketFromLessThanOrEqualToAmount(decimal? from, decimal cumulativeAmount)
    {
        return from == null || from <= cumulativeAmount;
    }
        
    private static bool IsBracketToMoreThanAmount(decimal? to, decimal cumulativeAmount)
    {
        return to == null || to > cumulativeAmount;
    }

    private static bool IsBracketToMoreThanOrEqualToAmount(decimal? to, decimal cumulativeAmount)
    {
        return to == null || to >= cumulativeAmount;
    }
        
        
    public int CompareTo(CalculationBracket other)
    {
        if (this == other)
            return 0;
        if (other == null)
            return 1;

        // A null From is treated as decimal.MinValue, so the bracket that is open below sorts
        // first; equal From values compare as 0 whatever To is.
        return (this.From ?? decimal.MinValue).CompareTo(other.From ?? decimal.MinValue);
    }

    public int CompareTo(object? obj)
    {
        if (obj == null)
            return 1;
        if (this == obj)
            return 0;

        if (obj is not CalculationBracket other)
            throw new ArgumentException("Object must be of type CalculationBracket");

        return CompareTo(other);
    }

    /// <summary>
    /// Comparer&lt;T&gt;.Default calls CompareTo and orders null before any bracket.
    /// </summary>
    public static bool operator <(CalculationBracket left, CalculationBracket right) => Comparer<CalculationBracket>.Default.Compare(left, right) < 0;

    public static bool operator >(CalculationBracket left, CalculationBracket right) => Comparer<CalculationBracket>.Default.Compare(left, right) > 0;

    public static bool operator <=(CalculationBracket left, CalculationBracket right) => Comparer<CalculationBracket>.Default.Compare(left, right) <= 0;

    public static bool operator >=(CalculationBracket left, CalculationBracket right) => Comparer<CalculationBracket>.Default.Compare(left, right) >= 0;
}


public static class CalculationBracketExtensions
{
    public static IEnumerable<CalculationBracket> AddCoveringBrackets(this IEnumerable<CalculationBracket> queryBrackets)
    {
        var x = new List<CalculationBracket>();
        x.AddRange(queryBrackets);
        // Empty input makes All true, and Min then throws InvalidOperationException.
        if (queryBrackets.All(bracket => bracket.From.HasValue))
        {
            var min = queryBrackets.Min(bracket => bracket.From.GetValueOrDefault());
            x.Add(new CalculationBracket{To = min, IsGenerated = true});
        }

        if (queryBrackets.All(bracket => bracket.To.HasValue))
        {
            var max = queryBrackets.Max(bracket => bracket.To.GetValueOrDefault());
            x.Add(new CalculationBracket{From = max, IsGenerated = true});
        }

        return x;
    }
}
