/*
 * Checks DateRangeChecker.Check, which classifies how two date ranges with inclusive ends relate.
 * Also checks ExpressionEqualityComparer, which lets expression trees act as dictionary keys that
 * match by shape.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Shared;
using Shared.Expressions;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class DateRangeAndExpressionTests
    {
        /// <summary>
        /// Ends are inclusive: ranges that share only January 31 count as Overlap, while February 1
        /// following January 31 is NoOverlap.
        /// </summary>
        [Theory]
        [InlineData("2024-01-01", "2024-01-31", "2024-02-01", "2024-02-28", DateRangeResult.NoOverlap)]
        [InlineData("2024-01-01", "2024-01-31", "2024-01-01", "2024-01-31", DateRangeResult.AEqualsB)]
        [InlineData("2024-01-10", "2024-01-20", "2024-01-01", "2024-01-31", DateRangeResult.AInB)]
        [InlineData("2024-01-01", "2024-01-31", "2024-01-10", "2024-01-20", DateRangeResult.BInA)]
        [InlineData("2024-01-01", "2024-01-31", "2024-01-31", "2024-02-28", DateRangeResult.Overlap)]
        public void Check_classifies_how_two_inclusive_ranges_meet(string aStart, string aEnd, string bStart, string bEnd, DateRangeResult expected)
        {
            Assert.Equal(expected, DateRangeChecker.Check(DateTime.Parse(aStart), DateTime.Parse(aEnd), DateTime.Parse(bStart), DateTime.Parse(bEnd)));
        }

        private class Item { public int A { get; set; } public int B { get; set; } }

        [Fact]
        public void Expression_keys_match_by_structure_not_by_reference()
        {
            var cache = new ConcurrentDictionary<Expression, string>(ExpressionEqualityComparer.Instance);
            Expression<Func<Item, int>> first = x => x.A + 1;
            // Differs from first only in its parameter name, so it must match first.
            Expression<Func<Item, int>> sameShape = y => y.A + 1;
            Expression<Func<Item, int>> otherMember = x => x.B + 1;
            Expression<Func<Item, int>> otherConstant = x => x.A + 2;

            cache[first] = "first";

            // Parameter names are ignored, but a different member or a different constant makes a
            // different key.
            Assert.True(cache.ContainsKey(sameShape));
            Assert.False(cache.ContainsKey(otherMember));
            Assert.False(cache.ContainsKey(otherConstant));
        }
    }
}
