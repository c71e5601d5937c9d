/*
 * Wraps a Guid as a Vogen value object paired with DatabaseId. Validation rejects Guid.Empty, even
 * though None is defined as that value.
 */
using System;
using CSharpFunctionalExtensions;
using NLog;

namespace Dorlavex.Identity
{
    [Vogen.ValueObject(underlyingType: typeof(Guid), conversions: Vogen.Conversions.Default)]
    [Vogen.Instance("None", "System.Guid.Empty")]
    public partial struct DatabaseGuid :
        IGlobalIdentifier<DatabaseGuid, DatabaseId>

    {
        static Vogen.Validation Validate(Guid value) => value != Guid.Empty
            ? Vogen.Validation.Ok
            : Vogen.Validation.Invalid("Database Guid must not be empty.");

        /// <summary>
        /// Unparseable text gives None. Parsing an empty Guid still reaches From, which fails
        /// validation.
        /// </summary>
        public static Maybe<DatabaseGuid> MaybeParse(string raw) =>
            Guid.TryParse(raw, out var val) ? From(val) : Maybe<DatabaseGuid>.None;
    }
}
