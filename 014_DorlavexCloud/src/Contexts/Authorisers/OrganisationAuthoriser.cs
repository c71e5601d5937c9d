/*
 * Decides whether the current user may create, read, write or delete organisations, returning
 * normally when allowed and throwing NotAuthorisedException otherwise. Every check first accepts
 * the blanket ADMINISTRATION_ORGANISATIONS setting. Failing that, the organisation is loaded
 * through the unauthenticated repository and access depends on it belonging to a group the user is
 * a member of, combined with a specific profile setting for all but reads. An organisation with no
 * group passes only through the blanket setting or, for reads, a blank username.
 */
using Shared.App.Session;
using Shared.Exceptions;
using Dorlavex.Cloud.Constants;
using Dorlavex.Cloud.Models.Users;

namespace Dorlavex.Cloud.Contexts.Authorisers
{
    internal class OrganisationAuthoriser : IOrganisationAuthoriser
    {
        internal OrganisationAuthoriser(ICloudAuthorisationRequestor cloudAuthorisationRequestor, IUsernameProvider usernameProvider, IUnauthenticatedOrganisationRepository unauthenticatedOrganisationRepository)
        {
            CloudAuthorisationRequestor = cloudAuthorisationRequestor;
            UsernameProvider = usernameProvider;
            UnauthenticatedOrganisationRepository = unauthenticatedOrganisationRepository;
        }

        private ICloudAuthorisationRequestor CloudAuthorisationRequestor { get; }

        private IUsernameProvider UsernameProvider { get; }

        private IUnauthenticatedOrganisationRepository UnauthenticatedOrganisationRepository { get; }

        /// <summary>
        /// Creation needs either setting; no organisation exists yet, so group membership plays no
        /// part.
        /// </summary>
        public void AuthoriseCreate()
        {
            if (CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ADMINISTRATION_ORGANISATIONS) ||
                CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ORGANISATION_CREATE))
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Checking the blanket setting first avoids the repository lookup; otherwise
        /// ORGANISATION_DELETE alone is not enough, and the user must also belong to the
        /// organisation's group.
        /// </summary>
        public void AuthoriseDelete(int id)
        {
            if (CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ADMINISTRATION_ORGANISATIONS))
                return;

            // Loaded through the unauthenticated repository, so fetching the organisation does not
            // itself depend on the permission being decided.
            var org = UnauthenticatedOrganisationRepository.GetEntityById(id);

            if (org.GroupID.HasValue && CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ORGANISATION_DELETE))
                if (CloudAuthorisationRequestor.IsMemberOfGroup(org.GroupID.Value))
                    return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseRead(int id)
        {
            // A blank or whitespace username passes before any setting check or lookup.
            if (CurrentUserIsProbablyDorlavexOrganisation())
            {
                return;
            }

            if (CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ADMINISTRATION_ORGANISATIONS))
                return;

            Entities.Organisation org = UnauthenticatedOrganisationRepository.GetEntityById(id);

            // Reading needs no specific profile setting: membership of the organisation's group is
            // enough.
            if (org.GroupID.HasValue)
            {
                if (CloudAuthorisationRequestor.IsMemberOfGroup(org.GroupID.Value))
                    return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseWrite(int id)
        {
            if (CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ADMINISTRATION_ORGANISATIONS))
                return;

            var org = UnauthenticatedOrganisationRepository.GetEntityById(id);

            if (org.GroupID.HasValue && CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ORGANISATION_UPDATE))
                if (CloudAuthorisationRequestor.IsMemberOfGroup(org.GroupID.Value))
                    return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Accepts any one of ORGANISATION_UPDATE, ORGANISATION_LICENCE or
        /// ORGANISATION_UPDATE_GROUP with group membership, a wider set than AuthoriseWrite, which
        /// requires ORGANISATION_UPDATE.
        /// </summary>
        public void AuthoriseWriteWithFullOptions(int id)
        {
            if (CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ADMINISTRATION_ORGANISATIONS))
                return;

            var organisation = UnauthenticatedOrganisationRepository.GetEntityById(id);

            if (organisation.GroupID.HasValue)
            {
                if (CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ORGANISATION_UPDATE) ||
                    CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ORGANISATION_LICENCE) ||
                    CloudAuthorisationRequestor.IsAuthorised(ProfileSettings.ORGANISATION_UPDATE_GROUP))
                {
                    if (CloudAuthorisationRequestor.IsMemberOfGroup(organisation.GroupID.Value))
                        return;
                }
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Used only by AuthoriseRead, where a true result grants read access to every
        /// organisation.
        /// </summary>
        private bool CurrentUserIsProbablyDorlavexOrganisation()
        {
            return string.IsNullOrWhiteSpace(UsernameProvider.Username);
        }
    }
}
