/*
 * Maps an EFUser entity to an IAuthorisationRequestor by pairing the user with the
 * licence-restricted profile setting provider injected through the constructor.
 */
using Dorlavex.Master.Helpers.ProfileSettings;
using Dorlavex.Master.Models.Users;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Entities
{
    public class EFUserToAuthorisationRequestorMapper : IEFUserToAuthorisationRequestorMapper
    {
        public EFUserToAuthorisationRequestorMapper(ILicenceRestrictedProfileSettingProvider licenceRestrictedProfileSettingProvider)
        {
            ProfileSettingTransformer = licenceRestrictedProfileSettingProvider;
        }
        ILicenceRestrictedProfileSettingProvider ProfileSettingTransformer { get; }

        public IAuthorisationRequestor Map(EFUser user)
        {
            // Each call wraps the given user in a new requestor, and every requestor this mapper
            // returns shares the one injected provider.
            return new AuthorisationRequestor(new ExplicitUserProvider(user), ProfileSettingTransformer);
        }
    }
}
