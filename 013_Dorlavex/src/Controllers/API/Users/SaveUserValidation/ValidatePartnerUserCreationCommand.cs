/*
 * Carries the creating user's name and how many Partner users already exist.
 */
using Dorlavex.Models.Master;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidatePartnerUserCreationCommand
    {
        public string CreatorUsername { get; set; }
        public int ExistingPartnerUsersCount { get; set; }
    }
}
