/*
 * Input to the own-licence check, which throws only when IsTargetUserActingUser is true and the
 * two licence strings differ.
 */
using Dorlavex.Models.Master;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateUserIsNotChangingOwnLicenceCommand
    {
        public string CurrentLicenceType { get; set; }
        public string UpdatedLicenceType { get; set; }
        public bool IsTargetUserActingUser { get; set; }
    }
}
