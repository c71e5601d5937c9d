using Dorlavex.MultiLingual.LanguageResources;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateTheCreatorOfPartnerUser : ICommandHandler<ValidateTheCreatorOfPartnerUserCommand>
    {
        public void Handle(ValidateTheCreatorOfPartnerUserCommand command)
        {
            // Exact, case-sensitive match: only the username dorlavex may create a Partner user.
            if (command.CreatorUsername != "dorlavex")
                throw new NotAuthorisedException(Language._CannotCreateAPartnerUser);
        }
    }
}
