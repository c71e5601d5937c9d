/*
 * Wraps a decimal as a growth increment that renders as its value followed by a percent sign,
 * created through Percent extensions on decimal, int and long.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Units
{
    public class Percentage : IGrowthIncrement
    {
        public decimal Value { get; }

        internal Percentage(decimal value)
        {
            Value = value;
        }

        /// <summary>
        /// Interpolation formats with the current culture and keeps the decimal's scale, so 10.50m
        /// gives 10.50%.
        /// </summary>
        public string SQL => $"{Value}%";

        public override string ToString() => SQL;

        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    public static class PercentageExtensions
    {
        public static Percentage Percent(this decimal value) => new Percentage(value);

        public static Percentage Percent(this int value) => new Percentage(value);

        public static Percentage Percent(this long value) => new Percentage(value);
    }
}
