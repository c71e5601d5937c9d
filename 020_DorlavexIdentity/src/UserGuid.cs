/*
 * Wraps a Guid as a Vogen value object that identifies a user. It rejects the empty Guid and
 * offers a parse that returns Maybe instead of throwing on bad text.
 */
using Vogen;

namespace Dorlavex.Identity
{
    [ValueObject(underlyingType: typeof(System.Guid), conversions: Conversions.Default)]
    [Instance("None", "System.Guid.Empty")]
    public partial struct UserGuid : IGlobalIdentifier<UserGuid, UserId>, IGlobalIdentifiable<UserGuid, System.Guid>
    {
        private static Validation Validate(System.Guid value)
        {
            if (value == System.Guid.Empty)
            {
                return Validation.Invalid("User Guid must not be empty.");
            }
            return Validation.Ok;
        }

        /// <summary>
        /// Text that is not a Guid gives None. The empty Guid's text, however, parses and then goes
        /// to From, where Validate rejects it.
        /// </summary>
        public static CSharpFunctionalExtensions.Maybe<UserGuid> MaybeParse(string raw)
        {
            if (System.Guid.TryParse(raw, out System.Guid value))
            {
                return CSharpFunctionalExtensions.Maybe.From(From(value));
            }
            return CSharpFunctionalExtensions.Maybe.None;
        }
    }
}
