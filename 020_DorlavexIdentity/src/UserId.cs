/*
 * Defines the user identifier as a Vogen value object over a non-negative int, with None at 0. It
 * has a string conversion that throws on bad input and a MaybeParse that returns None for unusable
 * text.
 */
using Vogen;

namespace Dorlavex.Identity
{
    [ValueObject(underlyingType: typeof(int), conversions: Conversions.NewtonsoftJson)]
    [Instance("None", 0)]
    public partial struct UserId : IGlobalIdentifiable<UserId, int>, IOrdinalIdentifier<UserId, UserGuid>
    {
        /// <summary>
        /// Throws on non-integer text, and Validate rejects negative values when From runs.
        /// </summary>
        public static implicit operator UserId(string value) => From(int.Parse(value));

        private static Validation Validate(int value)
        {
            if (value < 0)
            {
                return Validation.Invalid("User ID must be greater than zero.");
            }
            return Validation.Ok;
        }

        public static CSharpFunctionalExtensions.Maybe<UserId> MaybeParse(string raw)
        {
            // A negative integer parses but returns None rather than reaching From.
            if (int.TryParse(raw, out int value) && value >= 0)
            {
                return CSharpFunctionalExtensions.Maybe.From(From(value));
            }
            return CSharpFunctionalExtensions.Maybe.None;
        }
    }
}
