/*
 * Runs the two Partner-creation checks in order, creator name first, so a wrong creator fails
 * before the count of existing Partner users is considered.
 */
using Shared.CQS;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidatePartnerUserCreation : ICommandHandler<ValidatePartnerUserCreationCommand>
    {
        public void Handle(ValidatePartnerUserCreationCommand command)
        {
            new ValidateTheCreatorOfPartnerUser().Handle(new ValidateTheCreatorOfPartnerUserCommand { CreatorUsername = command.CreatorUsername });
            new ValidateThereIsOnlyOnePartnerUser().Handle(new ValidateThereIsOnlyOnePartnerUserCommand { ExistingPartnerUsersCount = command.ExistingPartnerUsersCount });
        }
    }
}
