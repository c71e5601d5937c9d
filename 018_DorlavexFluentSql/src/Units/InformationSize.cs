/*
 * Models an amount of bytes as a long and formats it with the largest binary prefix that divides
 * it exactly. It also gives value equality, ordering and arithmetic. Int extension methods build
 * sizes from byte, kilobyte, megabyte, gigabyte or terabyte counts using 1024-based multipliers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Units
{
    public class InformationSize : IMaxSize, IGrowthIncrement, IEquatable<InformationSize>, IComparable<InformationSize>
    {
        public long Value { get; }

        public InformationSize(long value)
        {
            Value = value;
        }

        public string SQL => ToString();
        public override string ToString()
        {
            var units = new[]
            {
                BinaryUnitPrefix.Tera,
                BinaryUnitPrefix.Giga,
                BinaryUnitPrefix.Mega,
                BinaryUnitPrefix.Kilo,
                BinaryUnitPrefix.None
            };

            var unit = BinaryUnitPrefix.None;
            // Zero would match Tera, so it stays in bare bytes. Otherwise the first prefix from
            // Tera down that leaves no remainder wins, e.g. 3145728 gives 3MB and 1536 gives
            // 1536B. None always matches as the last choice.
            if (Value != 0)
            {
                unit = units.First(u => (Value / u.Multiplier % 1) == 0);
            }
            return ToString(unit);
        }

        /// <summary>
        /// Floors the decimal quotient, e.g. 1.5 GB gives 1; a count beyond int range makes the
        /// decimal-to-int cast throw OverflowException.
        /// </summary>
        public int InGigabytes => (int)Math.Floor(Value / BinaryUnitPrefix.Giga.Multiplier);

        /// <summary>
        /// The long cast truncates toward zero, so 1536 bytes under Kilo render as 1kB.
        /// </summary>
        public string ToString(BinaryUnitPrefix unitPrefix) => $"{(long)(Value / unitPrefix.Multiplier)}{unitPrefix}B";

        public IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();

        public override bool Equals(object obj) => Equals(obj as InformationSize);
        public override int GetHashCode() => Value.GetHashCode();
        public bool Equals(InformationSize other) => (object)other != null && Value == other.Value;

        public static bool operator ==(InformationSize a, InformationSize b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(InformationSize a, InformationSize b) => !(a == b);
        /// <summary>
        /// Ordering compares Value only and needs a non-null operand on each side.
        /// </summary>
        public int CompareTo(InformationSize other) => Value.CompareTo(other.Value);

        public static bool operator <(InformationSize left, InformationSize right) => left.CompareTo(right) < 0;

        public static bool operator <=(InformationSize left, InformationSize right) => left.CompareTo(right) <= 0;

        public static bool operator >=(InformationSize left, InformationSize right) => left.CompareTo(right) >= 0;

        public static bool operator >(InformationSize left, InformationSize right) => left.CompareTo(right) > 0;

        public static InformationSize operator +(InformationSize a, InformationSize b) => new InformationSize(a.Value + b.Value);
        /// <summary>
        /// The decimal product is truncated by the long cast, e.g. 10.Megabytes() * 1.5m holds
        /// 15728640 bytes.
        /// </summary>
        public static InformationSize operator *(InformationSize a, decimal multiplier) => new InformationSize((long)(a.Value * multiplier));
    }

    public static class InformationSizeExtensions
    {
        public static InformationSize Bytes(this int value) => new InformationSize(value);

        public static InformationSize Kilobytes(this int value) => new InformationSize(value * (long)BinaryUnitPrefix.Kilo.Multiplier);

        public static InformationSize Megabytes(this int value) => new InformationSize(value * (long)BinaryUnitPrefix.Mega.Multiplier);

        /// <summary>
        /// Multiplying by a long keeps the product in long range, so 4.Gigabytes() holds 4294967296
        /// without int overflow.
        /// </summary>
        public static InformationSize Gigabytes(this int value) => new InformationSize(value * (long)BinaryUnitPrefix.Giga.Multiplier);

        public static InformationSize Terabytes(this int value) => new InformationSize(value * (long)BinaryUnitPrefix.Tera.Multiplier);
    }
}
