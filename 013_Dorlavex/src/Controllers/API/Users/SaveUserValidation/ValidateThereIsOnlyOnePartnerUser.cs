/*
 * Allows a new Partner user only while none exists.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Shared.CQS;
using System;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateThereIsOnlyOnePartnerUser : ICommandHandler<ValidateThereIsOnlyOnePartnerUserCommand>
    {
        public void Handle(ValidateThereIsOnlyOnePartnerUserCommand command)
        {
            // Any count above zero throws a plain Exception rather than NotAuthorisedException;
            // zero or a negative count passes.
            if (command.ExistingPartnerUsersCount > 0)
                throw new Exception(Language.APartnerUserAlreadyExists);
        }
    }
}
