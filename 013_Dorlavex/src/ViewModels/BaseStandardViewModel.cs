/*
 * Builds the shared page model for standard views from the request's app context. The
 * parameterless constructor gives every collection an empty instance and sets the header, logo and
 * footer defaults. The main constructor chains to it, then copies the signed-in user into a
 * UserDetails snapshot, takes settings and the dynamic logo, resolves the route area and, when
 * asked, appends the default stylesheet, library and script bundle names. Callers can then add
 * profile setting overrides and the user's accessible databases, both of which write into
 * CurrentUser.
 */
using Dorlavex.Constants;
using Dorlavex.Identity;
using Dorlavex.Master.Models.Permissions;
using static Dorlavex.Master.Models.Profile;
using Dorlavex.Models;
using Shared.Enums;
using Shared.Extensions;
using System.Collections.Generic;
using System.Web;

namespace Dorlavex.ViewModels
{
	public class BaseStandardViewModel
	{
		public BaseStandardViewModel()
		{
			BodyClasses = new List<string>();
			ExternalAssetsHeadHtml = "";
			ExternalAssetsBodyHtml = "";
			LayoutClasses = new List<string>();
			IncludeHeader = true;
			IncludeLogo = true;
			IncludeFooter = false;
			IsError = false;
			KeyValues = new Dictionary<string, object>();
			LibraryBundleNames = new List<string>();
			ScriptBundleNames = new List<string>();
			ScriptContentPaths = new List<string>();
			StylesheetBundleNames = new List<string>();
			StylesheetContentPaths = new List<string>();
		}

		/// <summary>
		/// appContext may be null. In that case CurrentUser, AppSettings and DynamicLogo stay null
		/// and UseScopedBootstrap stays false, so the default bundles use plain bootstrap even if
		/// scoping was requested. SetArea still runs and needs HttpContext.Current.
		/// </summary>
		public BaseStandardViewModel(AppContext appContext, bool withDefaultBundles, bool isUserSignedIn = true, bool useScopedBootstrap = false)
			: this()
		{
			IsUserSignedIn = isUserSignedIn;
			if (appContext != null)
			{
				if (appContext.Master.User != null)
				{
					var userDetails = new UserDetails();
					// CopyProperties fills the snapshot first; ID and QueryAsUserID are then
					// overwritten with the user's numeric IDs translated into global identifiers
					// through GlobalIdentifierLookup.
					userDetails.CopyProperties(appContext.Master.User);
					userDetails.QueryAsUserID = appContext.Master.User.QueryAsUser.ID.ToGlobalId<UserId>(appContext.GlobalIdentifierLookup);
					userDetails.Licences = appContext.Master.LicenceSettings.GetLicences();
					userDetails.ID = appContext
						.Master.User
						.ID
						.ToGlobalId<UserId>(
							appContext.GlobalIdentifierLookup);
					CurrentUser = userDetails;

					// Profile settings are loaded only for users with a profile; otherwise
					// ProfileSettings is not set here.
					if (appContext.Master.User.ProfileID.HasValue)
						CurrentUser.ProfileSettings = appContext.Master.ProfileSettings.GetAllForUser(appContext.Master.User, true);
				}

				AppSettings = appContext.Settings;
				DynamicLogo = appContext.GetDynamicLogo(HttpContext.Current);
				UseScopedBootstrap = useScopedBootstrap;
			}

			SetArea();

			if (withDefaultBundles)
			{
				if (UseScopedBootstrap)
				{
					StylesheetBundleNames.Add("bootstrap-scoped");
				}
				else
				{
					StylesheetBundleNames.Add("bootstrap");
				}

				StylesheetBundleNames.Add("dorlavex-js");
				StylesheetBundleNames.Add("dorlavex-ui");
				LibraryBundleNames.Add("libraries");
				ScriptBundleNames.Add("dorlavex");
				ScriptBundleNames.Add("dorlavex-ui");
				ScriptBundleNames.Add("views-layout");
				ScriptBundleNames.Add("views-frontend-events");
				ScriptBundleNames.Add("dorlavex-global-navigation-js2");
				ScriptBundleNames.Add("dorlavex-new-navigation-switch-js2");
				ScriptBundleNames.Add("frontend-events-js2");
				ScriptBundleNames.Add("federated-api-js2");
				ScriptContentPaths.Add("~/Home/ConstantsJS");
				// The language resources path ends with the current culture, so each culture gets
				// its own script URL.
				ScriptContentPaths.Add("~/Home/LangResources/" + LanguageHelper.GetCurrentCulture());
			}
		}

		public AppContext.AppSettings AppSettings { get; set; }
		public Area Area { get; protected set; }
		public List<string> BodyClasses { get; set; }
		public UserDetails CurrentUser { get; private set; }
		public string DynamicLogo { get; set; }
		public string ExternalAssetsHeadHtml { get; set; }
		public string ExternalAssetsBodyHtml { get; set; }
		public string ExternalViewLogoUrlOverride { get; set; }
		public bool IncludeFooter { get; set; }
		public bool IncludeHeader { get; set; }
		public bool IncludeLogo { get; set; }
		public bool IsError { get; set; }
		public bool IsUserSignedIn { get; private set; }
		public Dictionary<string, object> KeyValues { get; set; }
		public List<string> LayoutClasses { get; set; }
		public List<string> LibraryBundleNames { get; set; }
		public string PageTitle { get; set; }
		public List<string> ScriptBundleNames { get; set; }
		public List<string> ScriptContentPaths { get; set; }
		public List<string> StylesheetBundleNames { get; set; }
		public List<string> StylesheetContentPaths { get; set; }
		public bool UseScopedBootstrap { get; }

		/// <summary>
		/// Adds a new profile setting override, if the setting key already exists it will be replaced.
		/// </summary>
		public void AddCurrentUserProfileSettingOverride(KeyValuePair<string, bool> profileSetting)
		{
			// Requires CurrentUser and its ProfileSettings to be set. Removing an existing key
			// first turns the call into an overwrite: with X already true, passing (X, false)
			// leaves a single entry X=false.
			if (CurrentUser.ProfileSettings.ContainsKey(profileSetting.Key))
				CurrentUser.ProfileSettings.Remove(profileSetting.Key);

			CurrentUser.ProfileSettings.Add(profileSetting);
		}

		public void SetCurrentUserAccessibleDatabases(IEnumerable<AccessibleDatabase> userAccessibleDatabases)
		{
			// Without a signed-in user there is nothing to attach the list to, so the call does
			// nothing.
			if (CurrentUser == null)
				return;

			var list = new List<Dictionary<string, object>>();
			foreach (var d in userAccessibleDatabases)
			{
				// Each database becomes a plain dictionary with four fixed keys, and the result
				// replaces any earlier Databases list instead of merging with it.
				var db = new Dictionary<string, object>
				{
					{ "DefaultPeriod", d.DefinedPeriod.Name },
					{ "ID", d.Database.ID },
					{ "Name", d.Database.Name },
					{ "Title", d.Database.Title }
				};

				list.Add(db);
			}

			CurrentUser.Databases = list;
		}

		private void SetArea()
		{
			// A missing area token becomes an empty string and maps to Root. GetRequiredString
			// throws if the route has no controller value.
			var area = HttpContext.Current.Request.RequestContext.RouteData.DataTokens["area"] as string ?? "";
			var controller = HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("controller");

			// Matching is case-insensitive, and any unlisted area stays Root. The controller only
			// matters in the crm area: area "crm" with controller "Administration" gives
			// CRMAdministration, and any other controller gives CRM.
			Area = Area.Root;
			if (string.Equals(area, "rebates", System.StringComparison.OrdinalIgnoreCase))
				Area = Area.Rebates;
			else if (string.Equals(area, "administration", System.StringComparison.OrdinalIgnoreCase))
				Area = Area.Administration;
			else if (string.Equals(area, "crm", System.StringComparison.OrdinalIgnoreCase))
				Area = string.Equals(controller, "administration", System.StringComparison.OrdinalIgnoreCase)
					? Area.CRMAdministration
					: Area.CRM;
			else if (string.Equals(area, "mba", System.StringComparison.OrdinalIgnoreCase))
				Area = Area.MBA;
		}
	}
}
