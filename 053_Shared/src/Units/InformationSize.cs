/*
 * Holds a storage amount as a signed count of bytes, with 1024-based unit conversions, arithmetic,
 * ordering and a readable string. Values come from FromBytes or the extension methods, and
 * equality, ordering and hashing all reduce to Bytes alone. ToString picks the largest unit whose
 * magnitude reaches 1.
 */
using System;
using System.Globalization;

namespace Shared.Units
{
    /// <summary>
    /// An amount of storage, held in bytes; 1 KB = 1024 bytes.
    /// </summary>
    public readonly struct InformationSize : IEquatable<InformationSize>, IComparable<InformationSize>, IComparable
    {
        public const long BytesPerKilobyte = 1024L;
        public const long BytesPerMegabyte = BytesPerKilobyte * 1024L;
        /// <summary>
        /// 1024 * 1024 * 1024 = 1,073,741,824; the constants are long, so the products stay out of
        /// int range.
        /// </summary>
        public const long BytesPerGigabyte = BytesPerMegabyte * 1024L;

        private InformationSize(long bytes)
        {
            Bytes = bytes;
        }

        /// <summary>
        /// May be negative, since subtraction can give a result below zero; ToString copes with
        /// that through Math.Abs.
        /// </summary>
        public long Bytes { get; }

        public static InformationSize FromBytes(long bytes) => new InformationSize(bytes);

        /// <summary>Whole kilobytes (rounded down).</summary>
        public long InKilobytes => Bytes / BytesPerKilobyte;

        /// <summary>Whole megabytes (rounded down).</summary>
        public long InMegabytes => Bytes / BytesPerMegabyte;

        /// <summary>Whole gigabytes (rounded down).</summary>
        public long InGigabytes => Bytes / BytesPerGigabyte;

        public static InformationSize operator +(InformationSize a, InformationSize b) => new InformationSize(a.Bytes + b.Bytes);
        public static InformationSize operator -(InformationSize a, InformationSize b) => new InformationSize(a.Bytes - b.Bytes);
        /// <summary>
        /// Scales through decimal and rounds half away from zero: 1000 bytes * 1.0005m = 1000.5,
        /// giving 1001 bytes.
        /// </summary>
        public static InformationSize operator *(InformationSize size, decimal factor) => new InformationSize((long)decimal.Round(size.Bytes * factor, MidpointRounding.AwayFromZero));
        public static InformationSize operator *(decimal factor, InformationSize size) => size * factor;

        public static bool operator ==(InformationSize a, InformationSize b) => a.Bytes == b.Bytes;
        public static bool operator !=(InformationSize a, InformationSize b) => a.Bytes != b.Bytes;
        public static bool operator <(InformationSize a, InformationSize b) => a.Bytes < b.Bytes;
        public static bool operator >(InformationSize a, InformationSize b) => a.Bytes > b.Bytes;
        public static bool operator <=(InformationSize a, InformationSize b) => a.Bytes <= b.Bytes;
        public static bool operator >=(InformationSize a, InformationSize b) => a.Bytes >= b.Bytes;

        public bool Equals(InformationSize other) => Bytes == other.Bytes;
        public override bool Equals(object obj) => obj is InformationSize other && Equals(other);
        /// <summary>
        /// Built from Bytes alone, so sizes that are equal by Equals or == also hash alike.
        /// </summary>
        public override int GetHashCode() => Bytes.GetHashCode();
        public int CompareTo(InformationSize other) => Bytes.CompareTo(other.Bytes);
        /// <summary>
        /// Anything that is not an InformationSize, null included, throws rather than being
        /// ordered.
        /// </summary>
        public int CompareTo(object obj) => obj is InformationSize other ? CompareTo(other) : throw new ArgumentException("Not an InformationSize.", nameof(obj));

        /// <summary>
        /// In the largest unit that gives at least 1, e.g. "1.5 GB".
        /// </summary>
        public override string ToString()
        {
            // The unit is chosen by magnitude, so a negative size gets the same unit as its
            // positive: -2048 bytes prints "-2 KB".
            var absolute = Math.Abs(Bytes);
            // The format 0.## keeps at most two decimals and drops trailing zeros: 1,610,612,736 /
            // 1,073,741,824 = 1.5, printed "1.5 GB".
            if (absolute >= BytesPerGigabyte) return ((decimal)Bytes / BytesPerGigabyte).ToString("0.##", CultureInfo.InvariantCulture) + " GB";
            if (absolute >= BytesPerMegabyte) return ((decimal)Bytes / BytesPerMegabyte).ToString("0.##", CultureInfo.InvariantCulture) + " MB";
            if (absolute >= BytesPerKilobyte) return ((decimal)Bytes / BytesPerKilobyte).ToString("0.##", CultureInfo.InvariantCulture) + " KB";
            // Below 1024 bytes the count prints whole, e.g. "512 B".
            return Bytes.ToString(CultureInfo.InvariantCulture) + " B";
        }
    }
}
