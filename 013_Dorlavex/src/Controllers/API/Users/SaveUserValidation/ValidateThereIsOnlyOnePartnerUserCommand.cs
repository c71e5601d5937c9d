/*
 * Carries how many Partner users already exist before this creation.
 */
namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateThereIsOnlyOnePartnerUserCommand
    {
        public int ExistingPartnerUsersCount { get; set; }
    }
}
