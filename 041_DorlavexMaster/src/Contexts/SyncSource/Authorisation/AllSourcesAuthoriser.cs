/*
 * Authorises reading of sync sources: each check passes only when the requesting user is
 * authorised for "Administration_Sync", and otherwise throws NotAuthorisedException. Reading all
 * items uses the same check as a single read.
 */
using Shared.Exceptions;

namespace Dorlavex.Master.Contexts.SyncSource.Authorisation
{
    public class AllSourcesAuthoriser : IAllSourcesAuthoriser
    {
        public AllSourcesAuthoriser(Dorlavex.SharedModels.IAuthorisationRequestor applicationUser)
        {
            ApplicationUser = applicationUser;
        }

        private Dorlavex.SharedModels.IAuthorisationRequestor ApplicationUser { get; }

        public void AuthoriseRead()
        {
            if (UserCanAdministerSync())
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseReadAllItems()
        {
            AuthoriseRead();
        }

        /// <summary>
        /// Both public checks end up here, so changing this permission name changes access for
        /// reading one source and for reading all of them.
        /// </summary>
        private bool UserCanAdministerSync()
        {
            return ApplicationUser.IsAuthorised("Administration_Sync");
        }
    }
}
