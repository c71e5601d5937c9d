/*
 * Carries only the username of whoever is creating the Partner user.
 */
namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateTheCreatorOfPartnerUserCommand
    {
        public string CreatorUsername { get; set; }
    }
}
