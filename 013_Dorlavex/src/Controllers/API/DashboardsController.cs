/*
 * Serves HTTP endpoints for listing, reading, creating, cloning, updating, patching, sharing and
 * deleting dashboards. It converts between master-layer dashboard models and API models. Each
 * action calls either the injected contexts or the AppContext.Master services, then maps results
 * back through the ContextToApi overloads. Those overloads add optional extras chosen by boolean
 * flags or by an ApiDashboardRequest. The listing action sorts in the data layer where it can, and
 * otherwise sorts and pages the mapped results in memory. Edit and delete rights come from the
 * requestor's "ManageDashboards" and "SaveDashboard" authorisations, ownership, and whether the
 * dashboard has a solution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using Newtonsoft.Json;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.API;
using Dorlavex.Models.Mappers;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/dashboards")]
	public class DashboardsController : BaseApiController
	{
		/// <summary>
		/// Backing fields for the three internal properties below. While a field is null, its
		/// property falls back to the matching AppContext.Master service, so setting one replaces
		/// that service for this controller instance only.
		/// </summary>
		private IUserContext _userContext;
		private IDatabaseContext _databaseContext;
		private IDashboardRepository _dashboardRepository;

		public DashboardsController(
			IUserDashboardContext userDashboards,
			ISubscribeContext subscribes,
			IFolderContext folders,
			IAuthorisationRequestor authorisationRequestor,
			IProfileSettingContext profileSettings,
			IDashboardContext dashboardContext)
		{
			UserDashboards = userDashboards;
			Subscribes = subscribes;
			Folders = folders;
			AuthorisationRequestor = authorisationRequestor;
			ProfileSettings = profileSettings;
			Dashboards = dashboardContext;
		}

		/// <summary>
		/// Last-opened dates keyed by dashboard ID. GetCachedLastOpenedDateForDashboard creates it
		/// on first use, and it lives as long as this controller instance.
		/// </summary>
		private Dictionary<int, DateTime> DashboardLastOpenedDate { get; set; }
		private IUserDashboardContext UserDashboards { get; }
		private ISubscribeContext Subscribes { get; }
		private IFolderContext Folders { get; }
		private IAuthorisationRequestor AuthorisationRequestor { get; }
		private IProfileSettingContext ProfileSettings { get; }
		private IDashboardContext Dashboards { get; }

		internal IUserContext UserContext
		{
			get => _userContext ?? AppContext.Master.Users;
			set => _userContext = value;
		}

		internal IDatabaseContext DatabaseContext
		{
			get => _databaseContext ?? AppContext.Master.Databases;
			set => _databaseContext = value;
		}

		internal IDashboardRepository DashboardRepository
		{
			get => _dashboardRepository ?? AppContext.Master.DashboardRepository;
			set => _dashboardRepository = value;
		}

		[HttpPost]
		[Route("{dashboardID}/clone")]
		public ApiDashboard Clone(int dashboardID, ApiDashboard model)
		{
			// Sharing data is populated before the clone. The reload then uses model.ID after the
			// call, with shared users and folders included, so the response shows the stored
			// result.
			model.PopulateSharing();
			AppContext.Master.Dashboards.Clone(dashboardID, model);
			return ContextToApi(AppContext.Master.Dashboards.GetByID(model.ID, true, true));
		}

		[HttpDelete]
		[Route("{dashboardID}")]
		public void Delete(int dashboardID)
		{
			AppContext.Master.Dashboards.Delete(dashboardID);
		}

		/// <summary>
		/// This overload takes IDs from the query string, e.g. ?ids=4&amp;ids=7, and deletes them
		/// in one call.
		/// </summary>
		[HttpDelete]
		public void Delete([FromUri] List<int> ids)
		{
			AppContext.Master.Dashboards.Delete(ids);
		}

		[HttpGet]
		public IEnumerable<ApiDashboard> Get([FromUri] ApiDashboardRequest request)
		{
			// Copies paging and sort settings from the request into a plain PageRequest, which is
			// what the data layer and the in-memory pager take.
			var pageRequest = new PageRequest();
			request = request ?? new ApiDashboardRequest();
			pageRequest.CopyProperties(request);

			var sortByExtendedProperties = false;
			// Four columns exist only after mapping, so they set the flag and are renamed to the
			// ApiDashboard property. Three others become paths the data layer can sort on. For
			// example, "ownersName" becomes "owner.name" and is sorted at the source, while
			// "lastOpenedDate" is sorted later in memory. Any other column passes through
			// unchanged.
			switch (pageRequest.SortColumn?.ToLower())
			{
				case "hasexternallink":
					sortByExtendedProperties = true;
					pageRequest.SortColumn = nameof(ApiDashboard.HasExternalLink);
					break;
				case "lastopeneddate":
					sortByExtendedProperties = true;
					pageRequest.SortColumn = nameof(ApiDashboard.LastOpenedDate);
					break;
				case "sharedfoldernames":
					sortByExtendedProperties = true;
					pageRequest.SortColumn = nameof(ApiDashboard.SharedFolderNamesString);
					break;
				case "numberofsubscribers":
					sortByExtendedProperties = true;
					pageRequest.SortColumn = nameof(ApiDashboard.NumberOfSubscribers);
					break;
				case "numberofsharedusers":
					pageRequest.SortColumn = "userdashboards.count";
					break;
				case "ownersname":
					pageRequest.SortColumn = "owner.name";
					break;
				case "solutionname":
					pageRequest.SortColumn = "solution.name";
					break;
			}

			// When sorting in memory, the data layer gets a fresh PageRequest instead of the
			// caller's, so the caller's sort and paging are applied only after mapping. Shared
			// folders or users are loaded if any related include flag is set.
			var pageResponse = Dashboards.GetAll(
				sortByExtendedProperties ? new PageRequest() : pageRequest,
				request.Search,
				request.FolderID,
				request.OwnerID.HasValue ? LookupUserId(request.OwnerID.Value).Value : 0, request.IncludeSharedFolders || request.IncludeSharedFolderIDs || request.IncludeSharedFolderNames,
				request.IncludeSharedUsers || request.IncludeSharedUserIDs);

			// The total-count header comes from the data-layer response, not from the page finally
			// returned.
			AddEnumerableHeaders(pageResponse.TotalCount);

			// Select is lazy, so mapping and its per-dashboard lookups run only when the result is
			// enumerated.
			var apiDashboards = pageResponse.Results.Select(d => ContextToApi(d, request, true));
			if (sortByExtendedProperties)
			{
				// Applies the caller's sort and paging to the mapped objects, so columns such as
				// NumberOfSubscribers can be ordered.
				apiDashboards = apiDashboards.AsQueryable().ApplyPageRequest(pageRequest);
			}

			return apiDashboards;
		}

		[HttpGet]
		[Route("{dashboardID}/lines")]
		public IEnumerable<ApiLine> GetLinesForDashboard(int dashboardID)
		{
			return AppContext.Master.Lines.GetAllForDashboard(dashboardID).Select(l => new ApiLine
			{
				DashboardID = l.DashboardID,
				Description = l.Description,
				ID = l.ID,
				Name = l.Name,
				Position = l.Position,
			});
		}

		[HttpGet]
		[Route("{dashboardId}/widgets")]
		public IEnumerable<ApiWidget> GetWidgetsForDashboard(int dashboardId)
		{
			// Widgets are returned only if the dashboard is among those the repository lists for
			// the requestor's ID. Otherwise NotAuthorisedException is thrown before any widget is
			// read.
			if (!DashboardRepository.GetAllForUser(AuthorisationRequestor.ID).Any(d => d.ID == dashboardId))
			{
				throw new NotAuthorisedException();
			}
			return DashboardRepository.GetWidgets(dashboardId).Select(w => new ApiWidget
			{
				DatabaseId = w.DatabaseID,
				Description = w.Description,
				Id = w.ID,
				LineId = w.LineID,
				Name = w.Name,
				Type = w.Type,
				QueryXml = w.QueryXml,
				Xml = w.Xml,
			});
		}

		[HttpGet]
		[Route("user")]
		public IEnumerable<ApiDashboard> GetAllForUser([FromUri] ApiDashboardRequest request)
		{
			// Without a request, each dashboard is mapped in list view with every extra switched
			// off.
			var dashboards = AppContext.Master.DashboardRepository.GetAllForUser(AppContext.Master.User.ID);
			return request != null ? dashboards.Select(d => ContextToApi(d, request, true)) : dashboards.Select(d => ContextToApi(d, true, false, false, false, false, false, false));
		}

		[HttpGet]
		[Route("{dashboardID}")]
		public ApiDashboard GetDashboardByID(int dashboardID, bool includeSharedFolderIDs = false, bool includeSharedUserIDs = false, bool includeSharedFolders = false, bool includeSharedUsers = false, bool includeDatabaseIDs = false, bool includeCanDelete = false, bool includeSubscriptionID = false, bool includeIsEditable = false)
		{
			// Shared users and folders are loaded when either the objects or just their IDs are
			// asked for.
			return ContextToApi(AppContext.Master.Dashboards.GetByID(dashboardID, includeSharedUsers || includeSharedUserIDs, includeSharedFolders || includeSharedFolderIDs), includeSharedFolderIDs: includeSharedFolderIDs, includeSharedUserIDs: includeSharedUserIDs, includeDatabaseIDs: includeDatabaseIDs, includeCanDelete: includeCanDelete, includeSubscriptionID: includeSubscriptionID, includeIsEditable: includeIsEditable);
		}

		[HttpPost]
		public ApiDashboard Post(ApiDashboard model)
		{
			model.PopulateSharing();
			AppContext.Master.Dashboards.Create(model);
			return ContextToApi(AppContext.Master.Dashboards.GetByID(model.ID, true, true));
		}

		[HttpPatch]
		[Route("{dashboardID}")]
		public ApiDashboard Patch(int dashboardID, JsonPatchDocument<ApiDashboard> model)
		{
			// A missing or unreadable body arrives as null and is reported as
			// "MISSING_REQUEST_BODY".
			if (model == null)
			{
				throw new NotValidException(nameof(ApiDashboard), null, "MISSING_REQUEST_BODY");
			}

			// OpIs ignores case, so a path of "/id" is rejected as well.
			if (model.Operations.Any(o => OpIs(o, "ID")))
			{
				throw new BadRequestException("Cannot update entity ID");
			}

			// Values of shared-user operations are turned into master User objects before the
			// patch is mapped and applied.
			var sharedUsersOperations = model.Operations.Where(op => OpIs(op, "SharedUsers")).ToList();
			ResolveUserValues(sharedUsersOperations);

			var hasSharedUsersOperations = sharedUsersOperations.Any();
			var hasSharedFoldersOperations = model.Operations.Any(op => OpIs(op, "SharedFolders"));

			// Shared collections are loaded only when the patch touches them.
			var existingDashboard = Dashboards.GetByID(dashboardID, hasSharedUsersOperations, hasSharedFoldersOperations);
			// The API patch is mapped to a master-model patch and applied in place to the loaded
			// entity.
			var patch = DashboardMapper.PatchMasterFromPatchWebApi(model);
			patch.ApplyTo(existingDashboard);

			// If every operation targets only SharedFolders, SharedUsers or ExternalID, the
			// lighter UpdateSharing call is used, and any other path forces a full Update. An
			// empty operation list also satisfies All and takes the sharing path.
			if (model.Operations.All(op => OpIs(op, "SharedFolders") || OpIs(op, "SharedUsers") || OpIs(op, "ExternalID")))
			{
				Dashboards.UpdateSharing(existingDashboard);
			}
			else
			{
				Dashboards.Update(existingDashboard);
			}

			// Returns the patched entity as held in memory, without reloading it.
			return ContextToApi(existingDashboard);
		}

		private void ResolveUserValues(IEnumerable<Operation<ApiDashboard>> sharedUsersOperations)
		{
			foreach (var op in sharedUsersOperations)
			{
				if (op.value != null)
				{
					// Round-trips op.value through JSON with the controller's settings, so any
					// shape the patch body produced becomes a list of ApiSharedUser. ApiToContext
					// then keeps only ID, Name and Email.
					var deserializedValue = JsonConvert.DeserializeObject<IEnumerable<ApiSharedUser>>(JsonConvert.SerializeObject(op.value, JsonSerializerSettings), JsonSerializerSettings);
					op.value = deserializedValue.Select(ApiToContext).ToList();
				}
			}
		}

		[HttpPut]
		[Route("{dashboardID}")]
		public ApiDashboard Put(int dashboardID, ApiDashboard model)
		{
			// The ID in the route overrides any ID in the body.
			model.ID = dashboardID;
			model.PopulateSharing();
			AppContext.Master.Dashboards.Update(model);
			return ContextToApi(AppContext.Master.Dashboards.GetByID(model.ID, true, true));
		}

		[HttpPut]
		[Route("{dashboardID}/sharing")]
		public ApiDashboard PutSharing(int dashboardID, ApiDashboard model)
		{
			model.ID = dashboardID;
			model.PopulateSharing();
			AppContext.Master.Dashboards.UpdateSharing(model);
			return ContextToApi(AppContext.Master.Dashboards.GetByID(model.ID, true, true));
		}

		[HttpGet]
		[Route("sharing-targets/{targetId}")]
		public ApiSharingTargets GetSharingTargets(int targetId, bool isAdminPanel = false)
		{
			// IDs below 1 are rejected before any lookup.
			if (targetId < 1)
			{
				throw new BadRequestException("Invalid ID");
			}

			// The admin-panel scope is for those who may open the dashboards admin panel.
			if (isAdminPanel)
			{
				// The administrative-read check runs only for the admin-panel scope and before any
				// targets are loaded.
				Dashboards.AuthoriseAdministrativeRead();
			}

			// A super user counts as admin for the user list even outside the admin panel. The
			// folder list below depends only on isAdminPanel, though.
			var isAdmin = isAdminPanel || AuthorisationRequestor.IsSuperUser();

			var users = new GetDashboardSharingTargets(UserContext, Dashboards, DatabaseContext, DashboardRepository)
				.Users(targetId, isAdmin)
				.Select(ContextToApi);

			// Folders are limited unless the admin-panel scope is in use.
			var folders = new GetFoldersForSharing(AuthorisationRequestor, Folders)
				.Folders(!isAdminPanel)
				.Select(ContextToApi);

			return new ApiSharingTargets
			{
				Users = users,
				Folders = folders,
			};
		}

		[HttpDelete]
		[Route("external-id")]
		public void RemoveExternalLinks([FromUri] List<int> ids = null)
		{
			// With no ids in the query string, null is passed on as-is.
			AppContext.Master.Dashboards.RemoveExternalLinks(ids);
		}

		/// <summary>
		/// Marked NonAction so this public mapper is not exposed as a route. Each flag set adds at
		/// least one extra lookup for this dashboard.
		/// </summary>
		[NonAction]
		public ApiDashboard ContextToApi(Master.Models.Dashboard dashboard, bool listView = false, bool includeSharedFolderIDs = false, bool includeSharedUserIDs = false, bool includeDatabaseIDs = false, bool includeCanDelete = false, bool includeSubscriptionID = false, bool includeIsEditable = false)
		{
			var apiDashboard = new ApiDashboard();
			apiDashboard.CopyProperties(dashboard);
			apiDashboard.ApiSharedUsers = dashboard.SharedUsers?.Select(u => ContextToApi(u, listView, dashboard));
			apiDashboard.ApiSharedFolders = dashboard.SharedFolders?.Select(ContextToApi);
			// Expiry is formatted with the invariant culture to second precision, with a literal
			// trailing Z. It is null when there is no expiry.
			apiDashboard.ApiExternalIDExpiresOn = dashboard.ExternalIDExpiresOn.HasValue ? dashboard.ExternalIDExpiresOn.Value.ToString("yyyy-MM-dd'T'HH:mm:ssZ", System.Globalization.DateTimeFormatInfo.InvariantInfo) : null;

			if (includeSubscriptionID)
			{
				var user = AppContext.Master.User;
				var subscribes = Subscribes.GetAllForDashboard(apiDashboard.ID);
				// Only the current user's subscription is reported, and it stays null if they have
				// none.
				apiDashboard.SubscriptionID = subscribes.FirstOrDefault(s => s.UserID == user.ID)?.ID;
			}

			// CanDelete and IsEditable keep their defaults unless asked for.
			if (includeCanDelete)			
				apiDashboard.CanDelete = CanDeleteDashboard(dashboard);			

			if (includeIsEditable)			
				apiDashboard.IsEditable = CanEditDashboard(dashboard);			

			if (includeSharedFolderIDs)
			{
				var folders = Folders.GetAllForDashboard(dashboard.ID);
				apiDashboard.SharedFolderIDs = folders.Select(f => f.ID);
			}

			if (includeSharedUserIDs)
			{
				var users = UserDashboards.GetByDashboardID(dashboard.ID, false);
				apiDashboard.SharedUserIDs = users.Select(ud => ud.UserID);
			}

			if (includeDatabaseIDs)
			{
				apiDashboard.DatabaseIDs = AppContext.Master.DashboardRepository.GetDatabaseIDs(dashboard.ID);
			}

			return apiDashboard;
		}

		/// <summary>
		/// Request-driven mapping used by the listing actions. Here database IDs are gathered from
		/// the dashboard's widgets rather than from the repository's GetDatabaseIDs.
		/// </summary>
		private ApiDashboard ContextToApi(Master.Models.Dashboard dashboard, ApiDashboardRequest request, bool listView)
		{
			var apiDashboard = new ApiDashboard();
			apiDashboard.CopyProperties(dashboard);
			apiDashboard.ApiSharedUsers = dashboard.SharedUsers?.Select(u => ContextToApi(u, listView, dashboard));
			apiDashboard.ApiSharedFolders = dashboard.SharedFolders?.Select(ContextToApi);
			apiDashboard.ApiExternalIDExpiresOn = dashboard.ExternalIDExpiresOn.HasValue ? dashboard.ExternalIDExpiresOn.Value.ToString("yyyy-MM-dd'T'HH:mm:ssZ", System.Globalization.DateTimeFormatInfo.InvariantInfo) : null;

			if (request.IncludeDatabaseIDs)
			{
				var widgets = AppContext.Master.DashboardRepository.GetWidgets(dashboard.ID);
				// Widgets with database IDs 3, 3, none and 5 give [3, 5].
				apiDashboard.DatabaseIDs = widgets.Where(w => w.DatabaseID.HasValue).Select(w => w.DatabaseID.Value).Distinct().ToList();
			}

			if (request.IncludeOwnersName)
			{
				if (dashboard.OwnerID.HasValue)
				{
					// The owner's name is looked up in the full list of dashboard owners.
					apiDashboard.OwnersName = AppContext.Master.Users.GetAllDashboardOwners().SingleOrDefault(u => u.ID == dashboard.OwnerID.Value).Name;
				}
			}

			if (request.IncludeSharedFolderIDs || request.IncludeSharedFolderNames)
			{
				// Folders are fetched once and reused for both IDs and names.
				var folders = Folders.GetAllForDashboard(dashboard.ID);

				if (request.IncludeSharedFolderIDs)
				{
					apiDashboard.SharedFolderIDs = folders.Select(f => f.ID);
				}

				if (request.IncludeSharedFolderNames)
				{
					// Names are sorted, so the order does not depend on how folders are stored.
					apiDashboard.SharedFolderNames = folders.Select(f => f.Name).OrderBy(f => f);
				}
			}

			if (request.IncludeSharedUserIDs)
			{
				var users = UserDashboards.GetByDashboardID(dashboard.ID, false);
				apiDashboard.SharedUserIDs = users.Select(ud => ud.UserID);
			}

			if (request.IncludeSolutionName)
			{
				if (dashboard.SolutionID.HasValue)
				{
					apiDashboard.SolutionName = AppContext.Master.Solutions.GetByID(dashboard.SolutionID.Value).Name;
				}
			}

			if (request.IncludeLastOpenedDate)
			{
				// Served from the per-instance cache, so a listing fetches the date map once, not
				// once per dashboard.
				apiDashboard.LastOpenedDate = GetCachedLastOpenedDateForDashboard(apiDashboard.ID);
			}

			if (request.IncludeNumberOfSubscribers)
			{
				apiDashboard.NumberOfSubscribers = AppContext.Master.Subscribes.GetCountForDashboard(dashboard.ID);
			}

			if (request.IncludeIsEditable)
			{
				apiDashboard.IsEditable = CanEditDashboard(dashboard);
			}

			return apiDashboard;
		}

		private ApiSharedUser ContextToApi(User user)
		{
			return ContextToApi(user, false, null);
		}

		private ApiSharedUser ContextToApi(User user, bool listView, Master.Models.Dashboard dashboard)
		{
			// In list view only ID and BasicView are filled, and profile settings are not read.
			var apiUser = new ApiSharedUser {ID = user.ID, BasicView = listView};
			if (listView) return apiUser;

			var userProfileSettings = ProfileSettings.GetAllForUser(user, true);

			apiUser.Name = user.Name;
			apiUser.Email = user.Email;
			// External means the licence is exactly "External". Such users count as active only
			// once they have logged in, while all other users are active.
			apiUser.External = user.DorlavexLicence == "External";
			apiUser.Active = user.DorlavexLicence != "External" || user.LastLogin.HasValue;
			// Viewing requires a "Dashboards" profile setting whose value is true.
			apiUser.CanView = userProfileSettings.Any(ps => ps.Key == "Dashboards" && ps.Value);
			// Without a dashboard, as on the sharing-targets path, CanEdit reflects the general
			// right to edit any dashboard.
			apiUser.CanEdit = dashboard != null ? CanEditDashboard(dashboard) : CanEditAnyDashboard();

			return apiUser;
		}

		private User ApiToContext(ApiSharedUser apiUser)
		{
			return new User { ID = apiUser.ID, Name = apiUser.Name, Email = apiUser.Email };
		}

		private ApiSharedFolder ContextToApi(Master.Models.Folder folder)
		{
			return new ApiSharedFolder { ID = folder.ID, Name = folder.Name };
		}

		/// <summary>
		/// On a cache miss, the full date map from the master context is merged in. An ID still
		/// absent afterwards yields null, and each later lookup for it fetches the map again.
		/// </summary>
		private DateTime? GetCachedLastOpenedDateForDashboard(int dashboardID)
		{
			if (DashboardLastOpenedDate == null)
			{
				DashboardLastOpenedDate = new Dictionary<int, DateTime>();
			}

			if (!DashboardLastOpenedDate.ContainsKey(dashboardID))
			{
				DashboardLastOpenedDate.Merge(AppContext.Master.Dashboards.GetLastOpenedDateForDashboard());
			}

			return DashboardLastOpenedDate.ContainsKey(dashboardID) ? DashboardLastOpenedDate[dashboardID] : (DateTime?) null;
		}

		private bool CanEditDashboard(Master.Models.Dashboard dashboard)
		{
			var canEditAnyDashboard = CanEditAnyDashboard();

			// Owner-based saving is checked only when the broader right is missing, and it needs
			// "SaveDashboard" plus ownership.
			var canSaveDashboard = !canEditAnyDashboard && AuthorisationRequestor.IsAuthorised("SaveDashboard") && dashboard.OwnerID == AuthorisationRequestor.ID;
			var canEditUserDashboard = canEditAnyDashboard || canSaveDashboard;

			// A dashboard with a SolutionID is never editable. For example, both rights and no
			// solution give true, "SaveDashboard" alone gives true only for the owner, and any
			// solution gives false.
			return !dashboard.SolutionID.HasValue && canEditUserDashboard;
		}

		private bool CanEditAnyDashboard()
		{
			return AuthorisationRequestor.IsAuthorised("ManageDashboards") && AuthorisationRequestor.IsAuthorised("SaveDashboard");
		}

		private bool CanDeleteDashboard(Master.Models.Dashboard dashboard)
		{
			// Owners may delete if they can edit. Non-owners may delete only if the dashboard is
			// shared with them directly.
			var user = AppContext.Master.User;
			var users = UserDashboards.GetByDashboardID(dashboard.ID, false);
			var isShared = users.Select(ud => ud.UserID).Contains(user.ID);

			return
				(dashboard.OwnerID == user.ID && CanEditDashboard(dashboard)) ||
				(dashboard.OwnerID != user.ID && isShared);
		}

		/// <summary>
		/// Matches only a top-level path. "/sharedusers" matches "SharedUsers", while
		/// "/SharedUsers/0" does not.
		/// </summary>
		internal static bool OpIs(Operation operation, string propertyName)
		{
			return operation.path.Equals("/" + propertyName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Bound from the query string. It extends paging and sorting with a filter, owner, search
		/// text and flags choosing which extras the mapper adds.
		/// </summary>
		public class ApiDashboardRequest : PageRequest
		{
			public int FolderID { get; set; }
			public bool IncludeDatabaseIDs { get; set; }
			public bool IncludeLastOpenedDate { get; set; }
			public bool IncludeOwnersName { get; set; }
			public bool IncludeSharedFolderIDs { get; set; }
			public bool IncludeSharedFolders { get; set; }
			public bool IncludeSharedFolderNames { get; set; }
			public bool IncludeSharedUserIDs { get; set; }
			public bool IncludeSharedUsers { get; set; }
			public bool IncludeSolutionName { get; set; }
			public bool IncludeNumberOfSubscribers { get; set; }
			public bool IncludeIsEditable { get; set; }
			/// <summary>
			/// When set, this is resolved through LookupUserId before filtering, and when unset the
			/// filter receives 0.
			/// </summary>
			public GlobalIdentifier? OwnerID { get; set; }
			public string Search { get; set; }
		}
	}
}
