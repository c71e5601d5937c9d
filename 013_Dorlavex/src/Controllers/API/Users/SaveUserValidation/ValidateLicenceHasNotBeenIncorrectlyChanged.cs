/*
 * Rejects licence changes that cross the Partner boundary in either direction and rejects users
 * who change their own licence, using exact, case-sensitive string comparison. Only the Partner
 * check is exposed through the handler interface; the own-licence check is an extra public
 * overload.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateLicenceHasNotBeenIncorrectlyChanged : ICommandHandler<ValidatePartnerLicenceHasNotBeenChangedCommand>
    {
        private readonly string PartnerLicence = "Partner";

        /// <summary>
        /// Example: "Partner" to "Viewer" throws, "Viewer" to "Partner" throws, and "Partner" to
        /// "Partner" passes.
        /// </summary>
        public void Handle(ValidatePartnerLicenceHasNotBeenChangedCommand command)
        {
            // Partner licence can't be changed (In either direction)
            if (command.CurrentLicenceType == PartnerLicence && command.UpdatedLicenceType != PartnerLicence)
                throw new NotAuthorisedException(Language.PartnerLicenceCannotBeChanged);
            else if (command.CurrentLicenceType != PartnerLicence && command.UpdatedLicenceType == PartnerLicence)
                throw new NotAuthorisedException(Language.UserLicenceCannotBeChangedToPartner);
        }

        /// <summary>
        /// Any difference between the two licence strings, including null to a value, throws when
        /// the target is the acting user.
        /// </summary>
        public void Handle(ValidateUserIsNotChangingOwnLicenceCommand command)
        {
            // Users can't change their own licence
            if (command.IsTargetUserActingUser && command.CurrentLicenceType != command.UpdatedLicenceType)
                throw new NotAuthorisedException(Language.UserCannotChangeTheirOwnLicence);
        }
    }
}
