/*
 * Extends the base page model with a list of accessible users and an administration check that
 * covers both administration areas.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;

using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ViewModels
{
	public class StandardViewModel : BaseStandardViewModel
	{
		public IList<object> AccessibleUsers { get; private set; } = new List<object>();
		public bool IsAdministration => Area == Area.Administration || Area == Area.CRMAdministration;

		public StandardViewModel(AppContext appContext, bool withDefaultBundles = true, bool isUserSignedIn = true, bool useScopedBootstrap = false)
			: base(appContext, withDefaultBundles, isUserSignedIn, useScopedBootstrap)
		{
		}

		public void SetAccessibleUsers(IEnumerable<User> users, IGlobalIdentifierLookup globalIdentifierLookup)
		{
			// Replaces the list with anonymous records holding a global user ID, ModifiedOn
			// formatted by the current culture, the name and the username.
			AccessibleUsers = users
				.Select(u => new
				{
					ID = globalIdentifierLookup.ToGlobalId<UserId>(u.ID),
					ModifiedOn = u.ModifiedOn.ToString(),
					u.Name,
					u.Username
				})
				.ToList<object>();
		}
	}
}
