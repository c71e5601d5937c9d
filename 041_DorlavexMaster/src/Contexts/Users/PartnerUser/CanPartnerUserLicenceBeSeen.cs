/*
 * Decides whether the partner licence type can be offered: only for a new user, requested by a
 * superuser, in an environment that does not yet have a partner user.
 */
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Contexts.Users.PartnerUser
{
    public class CanPartnerUserLicenceBeSeen
    {
        public CanPartnerUserLicenceBeSeen(
            IAuthorisationRequestor authorisationRequestor,
            ILicencedEnvironment licencedEnvironment)
        {
            AuthorisationRequestor = authorisationRequestor;
            LicencedEnvironment = licencedEnvironment;
        }

        public IAuthorisationRequestor AuthorisationRequestor { get; }

        public ILicencedEnvironment LicencedEnvironment { get; }

        public bool PartnerLicenceTypeAvaliable(bool isNewUser = false)
        {
            // All three conditions must hold; for example, editing an existing user (isNewUser
            // false) always returns false.
            if (isNewUser && AuthorisationRequestor.IsSuperUser() && !LicencedEnvironment.IsThereAPartnerUser())
            {
                return true;
            }

            return false;
        }
    }
}
