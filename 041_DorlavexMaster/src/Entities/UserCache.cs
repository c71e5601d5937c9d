/*
 * Looks up the current user through the unauthenticated user context once, on first access, and
 * serves that same result through both AuthorisationUser and UserIdentifier.
 */
using System;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Models.Users;

namespace Dorlavex.Master.Entities
{
	public class UserCache :
		IUserProvider, IAuthorisationUserProvider, IUserIdentifierProvider
	{
		public UserCache(IUnauthenticatedUserContext unauthenticatedUserContext)
		{
			this.CachedValue = new Lazy<IAuthorisationUser>(unauthenticatedUserContext.FindCurrentUser);
		}

		private Lazy<IAuthorisationUser> CachedValue { get; }

		public IAuthorisationUser AuthorisationUser => this.CachedValue.Value;

		public IUserIdentifier UserIdentifier => this.CachedValue.Value;
	}
}
