/*
 * Defines validated value types for a sync source's ID, type, name and view SQL, a
 * case-insensitive name comparer, and the snapshot settings attached to a source. Vogen's
 * generated From methods run each private Validate, so bad input fails when the value is created.
 * SnapshotConfig.FromDtoFields turns raw DTO fields into optional values and picks the standard or
 * custom-period subclass from the period. ToDtoFields maps a config back to those fields, turning
 * absent values into null.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.ETL.Time;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Vogen;

#pragma warning disable CA1822 // Mark members as static
#pragma warning disable CA1034 // Nested types should not be visible
#pragma warning disable CA1303 // Do not pass literals as localized parameters
#pragma warning disable CA2243 // Attribute string literals should parse correctly

namespace Dorlavex.ETL.SyncSources
{
    [ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
    [Instance("None", 0)]
    public partial struct SyncSourceId
    {
        /// <summary>
        /// Zero and negative IDs fail here, so the None instance (0) exists only as the declared
        /// instance and cannot come from From.
        /// </summary>
        private static Validation Validate(int value) =>
            value <= 0
            ? Validation.Invalid("Sync Source ID must be greater than zero.")
            : Validation.Ok;
        /// <summary>
        /// int.Parse throws on non-numeric text; "0" or "-3" parse but then fail validation inside
        /// From.
        /// </summary>
        public static implicit operator SyncSourceId(string value) => SyncSourceId.From(int.Parse(value));
    }

    [ValueObject(typeof(string))]
    [Instance("Standard", "Standard")]
    [Instance("UserUpload", "UserUpload")]
    [Instance("Staging", "Staging")]
    [Instance("InternalManaged", "InternalManaged")]
    public partial struct SyncSourceType
    {
        /// <summary>
        /// Compares against the four declared instances, so "Staging" passes and any other string
        /// is rejected.
        /// </summary>
        private static Validation Validate(string value) =>
            value != Standard && value != UserUpload && value != Staging && value != InternalManaged
            ? Validation.Invalid("Sync Source Type must be one of the defined values.")
            : Validation.Ok;
    }

    [ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
    public partial struct SyncSourceName
    {
        /// <summary>
        /// The pattern rejects any name containing @, #, a backslash, a slash, &lt;, &gt;, |, a
        /// double quote, a colon, * or ?. The + requires at least one character.
        /// </summary>
        private static readonly Regex SourceNameRegex = new Regex(@"^[^@#\\/<>|"":*?]+$", options: RegexOptions.Compiled);

        /// <summary>
        /// Checks run in order (null, empty, over 100 characters, forbidden characters), and only
        /// the first failing rule's message is reported. The last message shows the pattern text.
        /// </summary>
        private static Validation Validate(string value) =>
            value is null
            ? Validation.Invalid("Sync Source Name cannot be null.")
            : value.Length == 0
            ? Validation.Invalid("Sync Source Name cannot be empty.")
            : value.Length > 100
            ? Validation.Invalid("Sync Source Name cannot be longer than 100 characters.")
            : !SourceNameRegex.IsMatch(value)
            ? Validation.Invalid($"Sync Source Name must match {SourceNameRegex}")
            : Validation.Ok;

        /// <summary>
        /// Vogen applies this before Validate, so "  Sales  " is stored as "Sales" and a
        /// whitespace-only name trims to empty and fails. Null passes through ?. unchanged and hits
        /// the null check.
        /// </summary>
        private static string NormalizeInput(string input) => input?.Trim();
    }

    /// <summary>
    /// Both members use OrdinalIgnoreCase so that hashing agrees with equality. This lets a set or
    /// dictionary treat "Sales" and "SALES" as one name.
    /// </summary>
    public class SyncSourceNameComparer : IEqualityComparer<SyncSourceName>
    {
        public bool Equals(SyncSourceName x, SyncSourceName y) =>
            StringComparer.OrdinalIgnoreCase.Equals(x.Value, y.Value);

        public int GetHashCode(SyncSourceName obj) =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Value);
    }

    [ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
    public partial struct SyncViewSql
    {
        /// <summary>
        /// Only null and empty are rejected; with no trimming, whitespace-only SQL is accepted.
        /// </summary>
        private static Validation Validate(string value) =>
            value is null
            ? Validation.Invalid("Sync View SQL cannot be null.")
            : value.Length == 0
            ? Validation.Invalid("Sync View SQL cannot be empty.")
            : Validation.Ok;
    }
}

namespace Dorlavex.ETL.SyncSources.Snapshots
{
    public abstract class SnapshotConfig : ILoadTypeConfig
    {
        /// <summary>
        /// The period is required, while timezone, day-end offset and retention are each
        /// independently optional.
        /// </summary>
        protected SnapshotConfig(SnapshotPeriod snapshotPeriod, Maybe<IanaTimeZoneInfo> snapshotTimezone, Maybe<SnapshotDayEnd> snapshotDayEndOffset, Maybe<SnapshotRetentionDays> snapshotRetentionDays)
        {
            SnapshotPeriod = snapshotPeriod;
            SnapshotTimezone = snapshotTimezone;
            SnapshotDayEndOffset = snapshotDayEndOffset;
            SnapshotRetentionDays = snapshotRetentionDays;
        }
       
        public SnapshotPeriod SnapshotPeriod { get; }
        public Maybe<IanaTimeZoneInfo> SnapshotTimezone { get; }
        public Maybe<SnapshotDayEnd> SnapshotDayEndOffset { get; }
        public Maybe<SnapshotRetentionDays> SnapshotRetentionDays { get; }

        // Parses dto properties into a snapshot config
        public static SnapshotConfig FromDtoFields(string snapshotPeriod, string? snapshotTimezone, TimeSpan? snapshotDayEndOffset, int? snapshotRetentionDays)
        {
            var period = (SnapshotPeriod)snapshotPeriod;
            // A null timezone becomes None; any other string goes through IanaTimeZoneInfo.From
            // and its validation.
            Maybe<IanaTimeZoneInfo> timezone = snapshotTimezone == null ? Maybe.None : IanaTimeZoneInfo.From(snapshotTimezone);
            var dayEndOffset = SnapshotDayEnd.FromOptional(snapshotDayEndOffset);
            // A null retention becomes None; a present value is converted with the explicit
            // SnapshotRetentionDays cast.
            Maybe<SnapshotRetentionDays> retentionDays = snapshotRetentionDays == null ? Maybe.None : (SnapshotRetentionDays)snapshotRetentionDays.Value;

            return From(period, timezone, dayEndOffset, retentionDays);
        }
        private static SnapshotConfig From(SnapshotPeriod snapshotPeriod, Maybe<IanaTimeZoneInfo> snapshotTimezone, Maybe<SnapshotDayEnd> snapshotDayEndOffset, Maybe<SnapshotRetentionDays> snapshotRetentionDays)
        {
            // Custom periods produce CustomPeriodSnapshotConfig and every other period produces
            // StandardPeriodSnapshotConfig.
            return snapshotPeriod.IsCustomPeriod()
                ? new CustomPeriodSnapshotConfig(snapshotPeriod, snapshotTimezone, snapshotDayEndOffset, snapshotRetentionDays)
                : new StandardPeriodSnapshotConfig(snapshotPeriod, snapshotTimezone, snapshotDayEndOffset, snapshotRetentionDays);
        }

        // Turns the config back into dto properties
        public (string, string?, TimeSpan?, int?) ToDtoFields()
        {
            var period = (string)SnapshotPeriod;
            // GetValueOrThrow is reached only after HasValue is true, so it does not throw here.
            // For the timezone, only its Id string is written back.
            string? timezone = SnapshotTimezone.HasValue ? SnapshotTimezone.GetValueOrThrow().Id : null;
            TimeSpan? dayEndOffset = SnapshotDayEndOffset.HasValue ? (TimeSpan)SnapshotDayEndOffset.GetValueOrThrow() : null;
            int? retentionDays = SnapshotRetentionDays.HasValue ? (int)SnapshotRetentionDays.GetValueOrThrow() : null;

            return (period, timezone, dayEndOffset, retentionDays);
        }
    }

    public class StandardPeriodSnapshotConfig : SnapshotConfig
    {
        public StandardPeriodSnapshotConfig(SnapshotPeriod snapshotPeriod, Maybe<IanaTimeZoneInfo> snapshotTimezone, Maybe<SnapshotDayEnd> snapshotDayEndOffset, Maybe<SnapshotRetentionDays> snapshotRetentionDays) 
            : base(snapshotPeriod, snapshotTimezone, snapshotDayEndOffset, snapshotRetentionDays)
        {
            // Repeats the factory's dispatch rule, so direct construction with a custom period
            // fails instead of building the wrong subclass.
            if (snapshotPeriod.IsCustomPeriod())
                throw new ArgumentException($"{nameof(snapshotPeriod)} '{snapshotPeriod}' is a custom period type.");
        }
    }
}
