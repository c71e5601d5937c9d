/*
 * Serves the favourites API: it lists, fetches, patches, deletes and shares saved favourites, and
 * removes their external links. Each action calls the injected contexts or AppContext.Master, then
 * passes the stored Favourite through ContextToApi. ContextToApi copies the favourite into an
 * ApiFavourite and fills an optional field only when the matching Include flag is set. Get
 * rewrites client sort names into data-side paths. For columns that only exist after mapping, Get
 * fetches everything unpaged, then sorts and pages in memory. The FavouriteLastOpenedDate cache
 * lives on the controller instance and is reused for every favourite it maps.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNetCore.JsonPatch;
using Newtonsoft.Json;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.Models.API;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Swagger;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Web.ActionFilters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/favourites")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    public class FavouritesController : BaseApiController
    {
        public FavouritesController(
            IDefinedPeriodContext definedPeriodContext,
            IAuthorisationRequestor authorisationRequestor,
            ISubscribeContext subscribes,
            IUserFavouriteContext userFavourites,
            IFavouriteContext favourites,
            IProfileSettingContext profileSettings,
            IFolderContext folders,
            IDatabaseRepository databaseRepository)
        {
            DefinedPeriodContext = definedPeriodContext;
            AuthorisationRequestor = authorisationRequestor;
            Subscribes = subscribes;
            UserFavourites = userFavourites;
            Favourites = favourites;
            ProfileSettings = profileSettings;
            Folders = folders;
            DatabaseRepository = databaseRepository;
        }

        private IDefinedPeriodContext DefinedPeriodContext { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private ISubscribeContext Subscribes { get; }
        private IUserFavouriteContext UserFavourites { get; }
        private IFavouriteContext Favourites { get; }
        private IProfileSettingContext ProfileSettings { get; }
        private IFolderContext Folders { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        /// <summary>
        /// Maps favourite ID to last-opened date. It stays null until
        /// GetCachedLastOpenedDateForFavourite first needs it, then grows by merging in fetched
        /// values.
        /// </summary>
        private Dictionary<int, DateTime> FavouriteLastOpenedDate { get; set; }

        [HttpDelete]
        [Route("{favouriteID}")]
        public void DeleteByID(int favouriteID)
        {
            Favourites.Delete(favouriteID);
        }

        [HttpDelete]
        [Route]
        public void Delete([FromUri] List<int> ids)
        {
            // The ids are bound from the query string as repeated values, e.g. ?ids=3&ids=8 gives
            // [3, 8].
            Favourites.Delete(ids);
        }

        /// <summary>
        /// Query-string options for Get. Paging and sorting come from PageRequest, while
        /// DatabaseID, FolderID, OwnerID and Search narrow the results. Each Include flag switches
        /// on one optional field or lookup in ContextToApi.
        /// </summary>
        public class ApiFavouriteRequest : PageRequest
        {
            public int DatabaseID { get; set; }
            public int FolderID { get; set; }
            public bool IncludeDatabaseName { get; set; }
            public bool IncludeLastOpenedDate { get; set; }
            public bool IncludeNumberOfSubscribers { get; set; }
            public bool IncludeOwnersName { get; set; }
            /// <summary>
            /// When set, this is turned into an internal user ID by LookupUserId. When absent,
            /// Identity.UserId.None is passed as the owner filter.
            /// </summary>
            public Identity.GlobalIdentifier? OwnerID { get; set; }
            public bool IncludeQuery { get; set; }
            public bool IncludeIsFinancialModeQuery { get; set; }
            public bool IncludeSharedFolderIDs { get; set; }
            public bool IncludeSharedFolderNames { get; set; }
            public bool IncludeSharedUserIDs { get; set; }
            public bool IncludeSharedFolders { get; set; }
            public bool IncludeSharedUsers { get; set; }
            public bool IncludeSolutionName { get; set; }
            public bool IncludeXml { get; set; }
            public bool IncludeCanDelete { get; set; }
            public bool IncludeSubscriptionID { get; set; }
            public string Search { get; set; }
        }

        [HttpGet]
        [Route]
        public IEnumerable<ApiFavourite> Get([FromUri] ApiFavouriteRequest request)
        {
            // The paging fields are copied into a separate PageRequest so the sort column can be
            // rewritten without changing request.
            var pageRequest = new PageRequest();
            // A null request is replaced with defaults, so every Include flag reads as false and
            // no filter is applied.
            request = request ?? new ApiFavouriteRequest();
            pageRequest.CopyProperties(request);

            var applyInMemorySortingAndPaging = false;
            // Client column names are matched case-insensitively; names not listed pass through
            // unchanged. Three of them (lastopeneddate, sharedfoldernames, hasexternallink) name
            // values that ContextToApi computes, so they switch to in-memory paging. For example,
            // sortColumn=DatabaseName becomes database.displayname and is still paged by GetAll.
            switch (pageRequest.SortColumn?.ToLower())
            {
                case "databasename":
                    pageRequest.SortColumn = "database.displayname";
                    break;
                case "lastopeneddate":
                    applyInMemorySortingAndPaging = true;
                    pageRequest.SortColumn = "LastOpenedDate";
                    break;
                case "sharedfoldernames":
                    applyInMemorySortingAndPaging = true;
                    pageRequest.SortColumn = "SharedFolderNamesString";
                    break;
                case "ownersname":
                    pageRequest.SortColumn = "owner.name";
                    break;
                case "numberofsharedusers":
                    pageRequest.SortColumn = "userfavourites.count";
                    break;
                case "numberofsubscribers":
                    pageRequest.SortColumn = "subscribes.count";
                    break;
                case "solutionname":
                    pageRequest.SortColumn = "solution.name";
                    break;
                case "hasexternallink":
                    applyInMemorySortingAndPaging = true;
                    pageRequest.SortColumn = "HasExternalLink";
                    break;
            }

            // In the in-memory case an empty PageRequest is sent, so all matching favourites come
            // back. Shared folders or users are loaded whenever any flag that needs them is set.
            var favourites = Favourites.GetAll(
                applyInMemorySortingAndPaging ? new PageRequest() : pageRequest,  // If we can't paginate from the DB, don't paginate here.
                request.OwnerID.HasValue ? LookupUserId(request.OwnerID.Value) : Identity.UserId.None,
                request.DatabaseID,
                request.FolderID,
                request.Search,
                request.IncludeSharedFolderIDs || request.IncludeSharedFolderNames || request.IncludeSharedFolders,
                request.IncludeSharedUserIDs || request.IncludeSharedUsers);

            // The total is the count reported by GetAll, taken before any in-memory paging, so the
            // header shows the full match count either way.
            AddEnumerableHeaders(favourites.TotalCount);

            // Select is deferred, so ContextToApi runs for each favourite only as the sequence is
            // enumerated. listView true reduces shared users to their IDs.
            var result = favourites.Results.Select(f => ContextToApi(f, request, listView: true));

            if (applyInMemorySortingAndPaging)
                result = result.AsQueryable().ApplyPageRequest(pageRequest);

            return result;
        }

        [HttpGet]
        [Route("{favouriteID}")]
        public ApiFavourite GetFavouriteByID(
            int favouriteID,
            bool includeQuery = false,
            bool includeSharedFolderIDs = false,
            bool includeSharedUserIDs = false,
            bool includeSharedFolders = false,
            bool includeSharedUsers = false,
            bool includeCanDelete = false,
            bool includeSubscriptionID = false,
            bool includeIsFinancialModeQuery = false)
        {
            // The shared-user and shared-folder flags only decide what GetByID loads, and
            // ApiSharedUsers and ApiSharedFolders follow from what was loaded. The remaining flags
            // are forwarded in a fresh request, and listView false returns full user details.
            return ContextToApi(
                Favourites.GetByID(favouriteID, includeSharedUsers || includeSharedUserIDs, includeSharedFolders || includeSharedFolderIDs),
                new ApiFavouriteRequest { IncludeQuery = includeQuery, IncludeCanDelete = includeCanDelete, IncludeSubscriptionID = includeSubscriptionID, IncludeIsFinancialModeQuery = includeIsFinancialModeQuery },
                false);
        }

        [HttpPatch]
        [Route("{favouriteID}")]
        public ApiFavourite Patch(int favouriteID, JsonPatchDocument<ApiFavourite> model)
        {
            // A missing body fails with the MISSING_REQUEST_BODY error code.
            if (model == null) throw new NotValidException(nameof(ApiFavourite), errorCode: "MISSING_REQUEST_BODY");

            // Any operation on /ID, in any letter case, is refused so a patch can never repoint
            // the entity.
            if (model.Operations.Any(op => op.path.Equals("/ID", StringComparison.OrdinalIgnoreCase))) throw new BadRequestException("Cannot update entity ID");

            // This query is deferred and yields the same Operation objects held in
            // model.Operations. The values that ResolveUserValues rewrites are therefore the ones
            // ApplyTo later sees.
            var sharedUsersOperations = model.Operations.Where(op => op.path.Equals("/SharedUsers", StringComparison.OrdinalIgnoreCase));

            ResolveUserValues(sharedUsersOperations);

            // Each relation is loaded only when the patch touches its path.
            var includeSharedUsers = sharedUsersOperations.Any();
            var includeSharedFolders = model.Operations.Any(op => op.path.Equals("/SharedFolders", StringComparison.OrdinalIgnoreCase));

            var favourite = Favourites.GetByID(favouriteID, includeSharedUsers, includeSharedFolders);
            // FavouriteMapper converts the patch written against ApiFavourite into one for the
            // Favourite model, which is then applied to the loaded entity.
            FavouriteMapper.PatchMasterFromPatchWebApi(model).ApplyTo(favourite);

            // If every operation targets SharedFolders, SharedUsers or ExternalID, only sharing is
            // saved. Any other path sends the whole entity through Update, e.g. [replace
            // /SharedUsers, replace /Name] goes to Update. An empty operation list also satisfies
            // All and takes the UpdateSharing branch.
            if (model.Operations.All(op => op.path.Equals("/SharedFolders", StringComparison.OrdinalIgnoreCase) || op.path.Equals("/SharedUsers", StringComparison.OrdinalIgnoreCase) || op.path.Equals("/ExternalID", StringComparison.OrdinalIgnoreCase)))
            {
                Favourites.UpdateSharing(favourite);
            }
            else
            {
                Favourites.Update(favourite);
            }
            // The reply uses default flags, so Xml is cleared and no optional lookups run.
            return ContextToApi(favourite);
        }

        /// <summary>
        /// Patch values arrive as loosely typed JSON. Serializing and deserializing each one with
        /// the controller's JsonSerializerSettings yields ApiSharedUser items, which are then
        /// replaced by User objects holding only ID, Name and Email. Operations with a null value
        /// are left untouched.
        /// </summary>
        private void ResolveUserValues(IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation<ApiFavourite>> sharedUsersOperations)
        {
            foreach (var sharedUserOperation in sharedUsersOperations)
            {
                if (sharedUserOperation.value != null)
                {
                    var apiSharedUser = JsonConvert.DeserializeObject<IEnumerable<ApiSharedUser>>(JsonConvert.SerializeObject(sharedUserOperation.value, JsonSerializerSettings), JsonSerializerSettings);
                    sharedUserOperation.value = apiSharedUser.Select(ApiToContext).ToList();
                }
            }
        }

        [HttpPut]
        [Route("{favouriteID}/sharing")]
        public ApiFavourite PutSharing(int favouriteID, ApiFavourite model)
        {
            // The route ID overrides any ID sent in the body.
            model.ID = favouriteID;
            model.PopulateSharing();

            // The update goes through AppContext.Master. The reply then reloads the favourite with
            // both relations so it reflects what was stored.
            AppContext.Master.Favourites.UpdateSharing(model);

            return ContextToApi(Favourites.GetByID(model.ID, true, true));
        }

        [HttpDelete]
        [Route("{favouriteID}/sharing")]
        public ApiFavourite RemoveSharing(int favouriteID)
        {
            // After the share is removed, the favourite is reloaded with both relations for the
            // reply.
            AppContext.Master.Favourites.RemoveShare(favouriteID);

            return ContextToApi(Favourites.GetByID(favouriteID, true, true));
        }

        [HttpGet]
        [Route("sharing-targets")]
        public ApiSharingTargets GetSharingTargets(int databaseID, bool
            isAdminPanel = false)
        {
            // Admin-panel calls must first pass AuthoriseAdministrativeRead. The folder query then
            // receives the inverse flag, false for the admin panel.
            if (isAdminPanel)
            {
                Favourites.AuthoriseAdministrativeRead();
            }

            // Users of the given database are mapped with full details and settings, since
            // listView is false.
            var users = AppContext.Master.Users.GetAllForDatabase(Identity.DatabaseId.From(databaseID)).Select(ContextToApi);

            var folders = new GetFoldersForSharing(AuthorisationRequestor, Folders)
                .Folders(!isAdminPanel).Select(ContextToApi);

            return new ApiSharingTargets
            {
                Users = users,
                Folders = folders
            };
        }

        [HttpDelete]
        [Route("external-id")]
        public void RemoveExternalLinks([FromUri] List<int> ids = null)
        {
            // When no ids are given in the query, null is passed straight to the context.
            Favourites.RemoveExternalLinks(ids);
        }

        [NonAction]
        public ApiFavourite ContextToApi(Favourite favourite)
        {
            return ContextToApi(favourite, new ApiFavouriteRequest());
        }

        /// <summary>
        /// Copies matching properties first, then maps the shared relations; each stays null when
        /// it was not loaded. Every Include flag adds its own lookup per favourite, so listing 50
        /// favourites with IncludeNumberOfSubscribers makes 50 subscriber queries.
        /// </summary>
        private ApiFavourite ContextToApi(Favourite favourite, ApiFavouriteRequest request, bool listView = false)
        {
            var apiFavourite = new ApiFavourite();

            apiFavourite.CopyProperties(favourite);
            apiFavourite.ApiSharedUsers = favourite.SharedUsers?.Select(user => ContextToApi(user, listView));
            apiFavourite.ApiSharedFolders = favourite.SharedFolders?.Select(ContextToApi);
            // In this custom pattern Z is written out as a literal character; the value is
            // formatted as stored, without conversion.
            apiFavourite.ApiExternalIDExpiresOn = favourite.ExternalIDExpiresOn?.ToString("yyyy-MM-dd'T'HH:mm:ssZ", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            if (request.IncludeSubscriptionID)
            {
                // Looks up the current requestor's subscription to this favourite; the result is
                // null when none exists.
                apiFavourite.SubscriptionID = Subscribes.FindSubscriptionByIDAndUserID(apiFavourite.ID, Identity.UserId.From(AuthorisationRequestor.ID))?.ID;
            }

            if (request.IncludeCanDelete)
            {
                apiFavourite.CanDelete = CanDeleteFavourite(favourite);
            }

            if (request.IncludeDatabaseName)
            {
                apiFavourite.DatabaseName = DatabaseRepository.GetByID(favourite.DatabaseID).Title;
            }

            if (request.IncludeNumberOfSubscribers)
            {
                apiFavourite.NumberOfSubscribers = Subscribes.GetAllForFavourite(favourite.ID).Count();
            }

            if (request.IncludeOwnersName)
            {
                // The owner's name is read without authorisation checks, and only when an owner is
                // set.
                if (favourite.OwnerID.HasValue)
                    apiFavourite.OwnersName = AppContext.Master.Users.WithoutAuth_GetByID((int)favourite.OwnerID).Name;
            }

            // The XML is parsed once and the result serves both flags.
            if (request.IncludeQuery || request.IncludeIsFinancialModeQuery)
            {
                var queryXml = QueryXml.FromXml(favourite.Xml);
                if (request.IncludeQuery)
                {
                    apiFavourite.Query = queryXml.ToJsonString(stripColumnLabel: false);
                }
                if (request.IncludeIsFinancialModeQuery)
                {
                    apiFavourite.IsFinancialModeQuery = queryXml.IsFinance();
                }
            }

            if (request.IncludeSharedFolderIDs || request.IncludeSharedFolderNames)
            {
                // A single folder lookup feeds both the ID list and the alphabetically sorted name
                // list.
                var sharedFolders = Folders.GetAllForFavourite(favourite.ID);

                if (request.IncludeSharedFolderIDs)
                {
                    apiFavourite.SharedFolderIDs = sharedFolders.Select(f => f.ID);
                }

                if (request.IncludeSharedFolderNames)
                {
                    apiFavourite.SharedFolderNames = sharedFolders.Select(f => f.Name).OrderBy(f => f);
                }
            }

            if (request.IncludeSharedUserIDs)
            {
                apiFavourite.SharedUserIDs = UserFavourites.GetAllForFavourite(favourite.ID, false).Select(uf => uf.UserID);
            }

            if (request.IncludeSolutionName)
            {
                if (favourite.SolutionID.HasValue)
                    apiFavourite.SolutionName = AppContext.Master.Solutions.GetByID((int)favourite.SolutionID).Name;
            }

            // CopyProperties copied Xml, so it is blanked here unless it was requested.
            if (!request.IncludeXml)
            {
                apiFavourite.Xml = null;
            }

            if (request.IncludeLastOpenedDate)
            {
                // A cache miss merges in everything GetLastOpenedDateForFavourite returns, so
                // later favourites in the same list are usually cache hits.
                apiFavourite.LastOpenedDate = GetCachedLastOpenedDateForFavourite(apiFavourite.ID);
            }

            return apiFavourite;
        }

        private ApiSharedUser ContextToApi(User user)
        {
            return ContextToApi(user, false);
        }

        /// <summary>
        /// With listView, only ID and BasicView are returned. Otherwise a user is External when the
        /// licence equals "External". External users count as Active only after a login, while all
        /// others are always Active. CanView and CanEdit need a true setting keyed Favourites or
        /// ManageFavourites.
        /// </summary>
        private ApiSharedUser ContextToApi(User user, bool listView)
        {
            var apiFavourite = new ApiSharedUser
            {
                ID = user.ID,
                BasicView = listView
            };

            if (listView) return apiFavourite;

            var userSettings = ProfileSettings.GetAllForUser(user);

            apiFavourite.Name = user.Name;
            apiFavourite.Email = user.Email;
            apiFavourite.External = user.DorlavexLicence == "External";
            apiFavourite.Active = user.DorlavexLicence != "External" || user.LastLogin.HasValue;
            apiFavourite.CanView = userSettings.Any(ps => ps.Key == "Favourites" && ps.Value);
            apiFavourite.CanEdit = userSettings.Any(ps => ps.Key == "ManageFavourites" && ps.Value);

            return apiFavourite;
        }

        private User ApiToContext(ApiSharedUser apiUser)
        {
            // Only ID, Name and Email carry over; every other User field keeps its default.
            return new User { ID = apiUser.ID, Name = apiUser.Name, Email = apiUser.Email };
        }

        private ApiSharedFolder ContextToApi(Folder folder)
        {
            return new ApiSharedFolder { ID = folder.ID, Name = folder.Name };
        }

        /// <summary>
        /// For example, with cached IDs {5}, a request for 7 triggers a merge. If 7 is still
        /// absent, the method returns null, and asking for 7 again fetches again.
        /// </summary>
        private DateTime? GetCachedLastOpenedDateForFavourite(int favouriteID)
        {
            if (FavouriteLastOpenedDate == null)
            {
                FavouriteLastOpenedDate = new Dictionary<int, DateTime>();
            }

            if (!FavouriteLastOpenedDate.ContainsKey(favouriteID))
            {
                FavouriteLastOpenedDate.Merge(Favourites.GetLastOpenedDateForFavourite());
            }

            if (!FavouriteLastOpenedDate.ContainsKey(favouriteID))
            {
                return null;
            }

            return FavouriteLastOpenedDate[favouriteID];
        }

        /// <summary>
        /// A user can manage a favourite with ManageFavourites, or with SaveFavourite when they own
        /// it. An owner may delete only a favourite with no SolutionID that they can manage. A
        /// non-owner may delete only when listed among the favourite's UserFavourites. So an owner
        /// with only SaveFavourite on a solution favourite gets false.
        /// </summary>
        private bool CanDeleteFavourite(Favourite favourite)
        {
            var profileSettings = ProfileSettings.GetAllForUser(AppContext.Master.User);
            var canManageFavourites = profileSettings["ManageFavourites"] ||
                                      (profileSettings["SaveFavourite"] && favourite.OwnerID == AuthorisationRequestor.ID);

            var isShared = favourite.SolutionID == null && canManageFavourites;

            var isShared2 = UserFavourites.GetAllForFavourite(favourite.ID, false).Select(ud => ud.UserID).Contains(AuthorisationRequestor.ID);

            // && binds tighter than ||, so this reads (owner and isShared) or (not owner and
            // isShared2).
            return favourite.OwnerID == AuthorisationRequestor.ID && isShared || (favourite.OwnerID != AuthorisationRequestor.ID && isShared2);
        }
    }
}
