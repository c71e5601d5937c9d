/*
 * Guards user administration: its only logic is a private check that throws NotAuthorisedException
 * when the user authoriser says the current user cannot administer the given user.
 */
using System.Linq.Expressions;

using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;

using Shared;
using Shared.Exceptions;

namespace Dorlavex.Master.Repositories
{
    public class RestrictionRepository
    {
        private IUserAuthoriser UserAuthoriser;

        /// <summary>
        /// Of the constructor arguments, only the user authoriser is stored.
        /// </summary>
        public RestrictionRepository(IUserAuthoriser userAuthoriser, IAuthorisationRequestor applicationUser, IRestrictionsProvider restrictions)
        {
            UserAuthoriser = userAuthoriser;
        }

        /// <summary>
        /// Returns normally when administration is allowed; otherwise it throws.
        /// </summary>
        private void ThrowIfCannotAdministerForUser(UserId userID)
        {
            if (!UserAuthoriser.CurrentUserCanAdministerUser(userID))
                throw new NotAuthorisedException();
        }
    }
}
