/*
 * Defines the statement identifiers as Vogen value objects. StatementId wraps a non-negative int
 * and StatementGuid wraps a non-empty Guid, and each has a None instance. Each MaybeParse turns
 * raw text into a Maybe, and the JSON identifier converter finds these methods by reflection to
 * tell the two forms apart.
 */
using Vogen;

namespace Dorlavex.Identity
{
    [ValueObject(underlyingType: typeof(int), conversions: Conversions.NewtonsoftJson)]
    [Instance("None", 0)]
    public partial struct StatementId : IGlobalIdentifiable<StatementId, int>, IOrdinalIdentifier<StatementId, StatementGuid>
    {
        /// <summary>
        /// int.Parse throws on non-integer text, and From passes a negative number to Validate,
        /// which rejects it.
        /// </summary>
        public static implicit operator StatementId(string value) => From(int.Parse(value));

        private static Validation Validate(int value)
        {
            if (value < 0)
            {
                return Validation.Invalid("Statement Id must not be negative.");
            }
            return Validation.Ok;
        }

        /// <summary>
        /// Non-integer text and negative integers yield None; a negative integer does not reach
        /// From.
        /// </summary>
        public static CSharpFunctionalExtensions.Maybe<StatementId> MaybeParse(string raw)
        {
            if (int.TryParse(raw, out int value) && value >= 0)
            {
                return CSharpFunctionalExtensions.Maybe.From(From(value));
            }
            return CSharpFunctionalExtensions.Maybe.None;
        }
    }

    [ValueObject(underlyingType: typeof(System.Guid), conversions: Conversions.Default)]
    [Instance("None", "System.Guid.Empty")]
    public partial struct StatementGuid : IGlobalIdentifier<StatementGuid, StatementId>, IGlobalIdentifiable<StatementGuid, System.Guid>
    {
        /// <summary>
        /// Vogen runs this check inside From, so Guid.Empty is kept for the None instance and From
        /// cannot produce it.
        /// </summary>
        private static Vogen.Validation Validate(System.Guid value)
        {
            if (value == System.Guid.Empty)
            {
                return Vogen.Validation.Invalid("Statement Guid must not be empty.");
            }
            return Vogen.Validation.Ok;
        }

        public static CSharpFunctionalExtensions.Maybe<StatementGuid> MaybeParse(string raw)
        {
            // Any text that Guid.TryParse rejects, such as "42", gives None here.
            if (System.Guid.TryParse(raw, out System.Guid value))
            {
                return CSharpFunctionalExtensions.Maybe.From(From(value));
            }
            return CSharpFunctionalExtensions.Maybe.None;
        }
    }
}
