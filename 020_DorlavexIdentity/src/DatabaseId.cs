/*
 * Wraps a non-negative int as a Vogen value object paired with DatabaseGuid, with None as zero.
 * Strings convert implicitly, or through MaybeParse without failing.
 */
using CSharpFunctionalExtensions;
using NLog;

namespace Dorlavex.Identity
{
    [Vogen.ValueObject(underlyingType: typeof(int), conversions: Vogen.Conversions.NewtonsoftJson)]
    [Vogen.Instance("None", 0)]
    public partial struct DatabaseId :
        IOrdinalIdentifier<DatabaseId, DatabaseGuid>
    {
        /// <summary>
        /// int.Parse throws on non-numeric text, and "-5" parses but fails validation in From.
        /// </summary>
        public static implicit operator DatabaseId(string value) => From(int.Parse(value));
        
        /// <summary>
        /// Zero passes, so the None instance is valid.
        /// </summary>
        static Vogen.Validation Validate(int value) => value < 0
            ? Vogen.Validation.Invalid("Database Id must not be negative.")
            : Vogen.Validation.Ok;

        /// <summary>
        /// Negative numbers parse as ints but give None rather than reaching From.
        /// </summary>
        public static Maybe<DatabaseId> MaybeParse(string raw) =>
            int.TryParse(raw, out var val) && val >= 0 ? From(val) : Maybe<DatabaseId>.None;
    }
}
