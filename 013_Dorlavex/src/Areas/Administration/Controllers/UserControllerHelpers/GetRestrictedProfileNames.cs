/*
 * Collects into an immutable set the names of the profiles whose settings the given authoriser
 * says the current user may not assign. Duplicate names collapse to one entry.
 */
using Dorlavex.Master.Authorisers;
using Dorlavex.Models.Master;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Dorlavex.Areas.Administration.Controllers.UserControllerHelpers
{
	public static class GetRestrictedProfileNames
	{
		public static ISet<string> ForProfilesAndUsersAuthoriser(
			IEnumerable<Profile> profiles,
			IUserAuthoriser userAuthoriser) =>
			profiles
				.Where(profile => !userAuthoriser.CurrentUserCanAssignProfileSettings(profile.Settings))
				.Select(profile => profile.Name)
				.ToImmutableHashSet();
	}
}
