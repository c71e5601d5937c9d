/*
 * Serves the legacy users HTTP API: per-user reads of dashboards, favourites, alerts, databases,
 * database metadata and defined periods; user listings; saving one user; bulk updates of many
 * users; and the summaries behind bulk restriction editing. Most actions take a global identifier
 * from the route, turn it into an internal user ID with LookupUserId, run an authorisation step,
 * then read or change the request's master context and map the entities into the response models
 * nested at the end of the class. Single-user writes finish with master.SaveChanges. BulkUpdate
 * instead works on MasterEntities inside one database transaction, committed after a single
 * SaveChanges. The user-database lookups are shared through findUserDatabase and ThrowNoAccess,
 * and defined-period writes clear the metadata and query result caches so later reads are rebuilt.
 */
using Hangfire;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dorlavex.App.Settings;
using Dorlavex.Controllers.API.Users;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Events;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Json;
using Dorlavex.Master.Models;
using static Dorlavex.Master.Models.BulkRestrictionSummary;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Models.Users.Restrictions;
using Dorlavex.Master.Queryables;
using Dorlavex.Master.Repositories;
using Dorlavex.SharedModels;
using Dorlavex.Master.Values;
using Dorlavex.Models;
using Dorlavex.Models.FS;
using Dorlavex.Models.Master;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.WebApi;
using Dorlavex.MultiLingual;
using Dorlavex.QueryModels;
using Dorlavex.Security.Filters;
using Dorlavex.Services;
using Dorlavex.UserEmails;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.GuidProvider;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Results;
using Version = Dorlavex.Models.Master.Version;
using UserDatabase = Dorlavex.Models.Master.UserDatabase;
using DefinedPeriod = Dorlavex.Models.WebApi.DefinedPeriod;
using UserDashboard = Dorlavex.Models.WebApi.UserDashboard;
using UserFavourite = Dorlavex.Models.WebApi.UserFavourite;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using UserDetails = Dorlavex.Master.Models.BulkRestrictionSummary.UserDetails;
using UserFolder = Dorlavex.Master.Entities.UserFolder;
using DorlavexLicenceTypes = Dorlavex.Master.Constants.DorlavexLicenceTypes;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/legacy/users")]
    public partial class LegacyUsersController : LegacyBaseApiController
    {
        /// <summary>
        /// A static logger shared by every controller instance; the authorisation warnings and the
        /// deprecation warning in GetAll are written through it.
        /// </summary>
        private static NLog.ILogger Logger { get; } = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The injected dependencies below are assigned once in the constructor and only read
        /// afterwards, so each action sees the same service instances for the lifetime of the
        /// controller.
        /// </summary>
        private Master.Contexts.IUserContext UserContext { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IAlertCacheContext AlertCaches { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private IMasterEntities MasterEntities { get; }
        private ILicenceSettingContext LicenceSettings { get; }
        private ILicenceRequestValidator LicenceRequestValidator { get; }
        private ILogRecentContext LogRecent { get; }
        private IUserAuthoriser UserAuthoriser { get; }
        private ICalendarContext Calendar { get; }
        private ISettingContext Settings { get; }
        private IUserDetailsEmailNotifier EmailNotification { get; }
        private ILogAuditContext AuditLogger { get; }
        private ISendEmailSignInDetails SendEmailSignInDetails { get; }
        private IRestrictionChangeContext RestrictionChangeContext { get; }
        private IUserDatabaseContext UserDatabaseContext { get; }
        private IBulkUserDashboardAccessQuery BulkUserDashboardAccessQuery { get; }
        private IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }
        /// <summary>
        /// Converts between internal integer IDs and global identifiers, both for mapping defined
        /// periods and for producing the GlobalID returned by SaveUser.
        /// </summary>
        private Identity.IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        private ISessionContext SessionContext { get; }
        private IGuidProvider GuidProvider { get; }
        private IUserLoginAttemptContext UserLoginAttemptContext { get; }

        private Master.Contexts.IDefinedPeriodContext DefinedPeriods { get; }

        /// <summary>
        /// Turns a user-database entity into the view model returned by GetDatabases.
        /// </summary>
        private readonly IUserDatabaseMapper _userDatabaseMapper;
        private readonly IFSAppService _fsAppService;

        public LegacyUsersController(
            Master.Contexts.IUserContext userContext,
            IAlertCacheContext alertCaches,
            IMasterEntities masterEntities,
            ICalendarContext calendarContext,
            IFeatureFlagRepository featureFlagRepository,
            ILicenceSettingContext licenceSettings,
            ILicenceRequestValidator licenceRequestValidator,
            ILogRecentContext logRecent,
            IAuthorisationRequestor authorisationRequestor,
            ISettingContext settingContext,
            IUserAuthoriser userAuthoriser,
            IUserDetailsEmailNotifier emailNotification,
            ILogAuditContext auditLogger,
            ISendEmailSignInDetails sendEmailSignInDetails,
            IRestrictionChangeContext restrictionContext,
            IUserDatabaseContext userDatabaseContext,
            IBulkUserDashboardAccessQuery bulkUserDashboardAccessQuery,
            IMasterSqlConnectionFactory masterSqlConnectionFactory,
            Identity.IGlobalIdentifierLookup globalIdentifierLookup,
            ISessionContext sessionContext,
            IGuidProvider guidProvider,
            IUserLoginAttemptContext userLoginAttemptContext,
            Master.Contexts.IDefinedPeriodContext definedPeriodContext,
            IFSAppService fsAppService,
            IUserDatabaseMapper userDatabaseMapper
            )
        {
            // Only stores the dependencies; no lookups or authorisation happen until an action
            // runs.
            UserContext = userContext;
            AuthorisationRequestor = authorisationRequestor;
            AlertCaches = alertCaches;
            MasterEntities = masterEntities;
            FeatureFlagRepository = featureFlagRepository;
            LicenceRequestValidator = licenceRequestValidator;
            LicenceSettings = licenceSettings;
            LogRecent = logRecent;
            Calendar = calendarContext;
            Settings = settingContext;
            UserAuthoriser = userAuthoriser;
            EmailNotification = emailNotification;
            AuditLogger = auditLogger;
            SendEmailSignInDetails = sendEmailSignInDetails;
            RestrictionChangeContext = restrictionContext;
            UserDatabaseContext = userDatabaseContext;
            BulkUserDashboardAccessQuery = bulkUserDashboardAccessQuery;
            MasterSqlConnectionFactory = masterSqlConnectionFactory;
            GlobalIdentifierLookup = globalIdentifierLookup;
            SessionContext = sessionContext;
            GuidProvider = guidProvider;
            UserLoginAttemptContext = userLoginAttemptContext;
            DefinedPeriods = definedPeriodContext;
            _fsAppService = fsAppService;
            _userDatabaseMapper = userDatabaseMapper;
        }

        /// <summary>
        /// Get the dashboards the user can view based on their permissions
        /// </summary>
        /// <param name="id"></param>
        /// <param name="folderID">The ID of a folder to filter by</param>
        /// <param name="lastUpdated">The UTC date/time of the last something. The API only returns dashboards changed since this value. Eg 2017-05-31 10:12:23</param>
        /// <param name="ownerID">The userID of the dashboard's owner. Set this to 0 for built-in dashboards.</param>
        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/dashboards")]
        public IEnumerable<UserDashboard> GetDashboards(GlobalIdentifier id, int? folderID = null, DateTime? lastUpdated = null, int? ownerID = null)
        {
            // The route value is a global identifier, so it is resolved to the internal user ID
            // before any query or authorisation check uses it.
            var resolvedUserId = LookupUserId(id);

            // The check and the warning are handed over as delegates, so neither runs on this
            // line; the helper receives them together with the feature flag value and decides what
            // happens.
            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/dashboards endpoint accessed without required auth (STAR-380) Org: {organisation.id} Requesting user: {username} Requested user ID: {user.id}", appContext.Organisation.ID, appContext.Username, resolvedUserId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // Loads the user entity by the resolved ID and passes it, with a connection factory,
            // to the dashboard query; the three optional filters are forwarded unchanged, with
            // null meaning no filter.
            return UserDashboardQuery.GetDashboardsForUser(master.Users.Find(resolvedUserId.Value), MasterSqlConnectionFactory, folderID, lastUpdated, ownerID);
        }

        /// <summary>
        /// Returns the list of users who have access to each dashboard. This is for the Bulk Update tool in User Administration.
        /// </summary>
        /// <param name="userIds">List of user ids to checks. Pass 0 for the built-in dashboards.</param>
        [LegacyExceptionFilter]
        [HttpPost, Route("bulk-update/dashboards")]
        public IEnumerable<BulkUserAvailableDashboard> GetBulkUserDashboards(List<GlobalIdentifier> userIds)
        {
            // All requested IDs are resolved up front, because the same resolved list is read
            // again for every dashboard row below.
            var resolvedUserIds = LookupUserIds(userIds);

            // Produces one entry per dashboard returned by the access query; the projection is
            // lazy, so the rows are built as the response is serialised.
            return BulkUserDashboardAccessQuery.ConsumeByUsers(resolvedUserIds)
                .Select(row =>
                {
                    // ExcludedUserIds is the set of requested users without access to this
                    // dashboard. For example, a request for users 1, 2 and 3 and a row whose
                    // UserIDs are {2} gives ExcludedUserIds {1, 3}; Except also removes duplicates
                    // from the requested list.
                    return new BulkUserAvailableDashboard
                    {
                        ID = row.DashboardID,
                        Name = row.DashboardName,
                        UserIds = row.UserIDs,
                        ExcludedUserIds = resolvedUserIds.Select(userId => userId.Value).Except(row.UserIDs)
                    };
                });
        }

        /// <summary>
        /// Get the Alert favourites a user has which the user can view based on their permissions
        /// </summary>
        /// <param name="id">The ID of the user</param>
        /// <param name="databaseID">Optional filter for the ID of a database</param>
        /// <param name="folderID">Optional filter for the ID of a folder</param>
        /// <param name="ownerID">Optional Filter for the userID of a favourite's owner. Set to 0 to filter by built-in favourites</param>
        /// <returns>A list of simple Alert favourites</returns>
        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/alerts")]
        public IEnumerable<UserFavourite> GetAlerts(GlobalIdentifier id, int? databaseID = null, int? folderID = null, GlobalIdentifier? ownerID = null)
        {
            var resolvedUserId = LookupUserId(id);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/alerts endpoint accessed without required auth (STAR-380) Org: {organisation.id} Requesting user: {username} Requested user ID: {user.id}", appContext.Organisation.ID, appContext.Username, resolvedUserId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // Loads the favourites for the user before the entity is read, so that AllFavourites
            // below works on data that is already fetched.
            master.PreFetchAllUserFavourites(resolvedUserId);

            var user = master.Users.Find(resolvedUserId.Value);
            // Keeps only favourites whose query XML is an alert; the optional filters below narrow
            // this set further and combine as AND.
            var query = user.AllFavourites.Where(f => f.QueryXml.IsAlert());
            if (databaseID.HasValue)
            {
                query = query.Where(a => a.DatabaseID == databaseID.Value);
            }

            if (folderID.HasValue)
            {
                // Each favourite's folder IDs are materialised into a list and tested for the
                // requested folder, so a favourite stored in several folders matches if any of
                // them is the one asked for.
                query = query.Where(a => a.Folders.Select(f => f.ID).ToList().Contains(folderID.Value));
            }

            if (ownerID.HasValue)
            {
                // The owner's global identifier is resolved once, outside the lambda, so the
                // lookup is not repeated for each favourite tested.
                var resolvedOwnerId = LookupUserId(ownerID.Value);
                query = query.Where(a => a.OwnerID == resolvedOwnerId.Value);
            }

            // The alert mapper gets the alert cache and the requesting identity as well as the
            // user and context, which the plain favourite mapper in GetFavourites does not take.
            return UserFavouriteMapper.MasterToWebApiWithAlertMany(
                query,
                user,
                master,
                appContext,
                AlertCaches,
                AuthorisationRequestor
            );
        }

        /// <summary>
        /// Get the report favourites, excluding alerts, a user has based on their permissions
        /// </summary>
        /// <param name="id">The ID of the user</param>
        /// <param name="databaseID">Optional filter for the ID of a database</param>
        /// <param name="folderID">Optional filter for the ID of a folder</param>
        /// <param name="ownerID">Optional Filter for the userID of a favourite's owner. Set to 0 to filter by built-in favourites</param>
        /// <returns>A list of simple non-Alert favourites</returns>
        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/favourites")]
        public IEnumerable<UserFavourite> GetFavourites(GlobalIdentifier id, int? databaseID = null, int? folderID = null, GlobalIdentifier? ownerID = null)
        {
            var resolvedUserId = LookupUserId(id);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/favourites endpoint accessed without required auth (STAR-380) Org: {organisation.id} Requesting user: {username} Requested user ID: {user.id}", appContext.Organisation.ID, appContext.Username, resolvedUserId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            master.PreFetchAllUserFavourites(resolvedUserId);

            var user = master.Users.Find(resolvedUserId.Value);
            // Starts from all of the user's favourites; the database, folder and owner filters
            // then narrow it the same way as in GetAlerts.
            var query = user.AllFavourites;
            if (databaseID.HasValue)
            {
                query = query.Where(f => f.DatabaseID == databaseID.Value);
            }

            if (folderID.HasValue)
            {
                query = query.Where(f => f.Folders.Select(fo => fo.ID).ToList().Contains(folderID.Value));
            }

            if (ownerID.HasValue)
            {
                var resolvedOwnerId = LookupUserId(ownerID.Value);
                query = query.Where(f => f.OwnerID == resolvedOwnerId.Value);
            }

            // Maps the filtered favourites to API models for this user; the query runs here, since
            // each filter above only extends it.
            return UserFavouriteMapper.MasterToWebApiMany(query, user, master);
        }

        /// <summary>
        /// Get the databases a user has access to
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lastUpdated">The UTC date/time of the last something. The API only returns databases marked as built since this value. Eg 2017-05-31 10:12:23</param>
        /// <returns>A list of corresponding database view models</returns>
        /// <remarks>The returned IEnumerable is always ordered by DisplayOrder (ascending)</remarks>
        [LegacyExceptionFilter]
        [Route("{id}/databases")]
        public IEnumerable<UserDatabaseViewModel> GetDatabases(GlobalIdentifier id, DateTime? lastUpdated = null)
        {
            var resolvedUserId = LookupUserId(id);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/databases endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Requested userID: {user.id}", appContext.Organisation.ID, appContext.Username, resolvedUserId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // The string includes load each user-database row's database and default period
            // together with it; only the rows for the resolved user are selected.
            var query = master.UserDatabases.Include("UserDatabases.Database").Include("UserDatabases.DefaultPeriod")
                .Where(ud => ud.UserID == resolvedUserId.Value);
            // IsDesigned is true when any Version row exists for the database. The projection is
            // run in SQL and materialised with ToList before the mapper is called, because the
            // mapper is ordinary C# that the database query cannot translate.
            var databases = query
                                .Select(ud => new
                                {
                                    ud,
                                    IsDesigned = master.Versions.Any(v => v.DatabaseID == ud.Database.ID)
                                }).ToList()
                                .Select(o => _userDatabaseMapper.UserDatabaseToViewModel(o.ud, appContext.Cache, o.IsDesigned));

            // The date filter runs in memory after mapping and is strict: a database whose
            // LastBuilt equals lastUpdated exactly is not returned.
            if (lastUpdated.HasValue)
            {
                databases = databases.Where(d => d.LastBuilt > lastUpdated.Value);
            }

            return databases;
        }



        /// <summary>
        /// Looks up the user by username rather than by global identifier. Its CacheControl
        /// duration is int.MaxValue and it carries the anonymous-access filter; no authorisation
        /// helper is called in the body.
        /// </summary>
        [DorlavexWebApiAuthoriseAnonymousFilter]
        [CacheControl(int.MaxValue)]
        [LegacyExceptionFilter]
        [Route("name/{username}/databases/{databaseID}/metadata")]
        [PascalCasing]// This endpoint is being depreciated. Are not allowing users to escape us with a PascalCase(forced by the client solutions). Both binding and result should match.
        public UserDatabaseMetadata GetUserDatabaseMetadataByUsername(string username, int databaseID)
        {
            // Usernames are compared after trimming and lowercasing on both sides, so " Bob " in
            // the route matches a stored "bob". SingleOrDefault throws if more than one
            // user-database row matches.
            var ud = master.UserDatabases.Include(ud => ud.Database).Include(ud => ud.User)
                .SingleOrDefault(ud => ud.DatabaseID == databaseID && ud.User.Username.Trim().ToLower() == username.Trim().ToLower());
            if (ud == null)
            {
                // When there is no matching row, the user is looked up on its own so that
                // ThrowNoAccess can report which of user, database or access is missing.
                var user = master.Users.FirstOrDefault(u => u.Username.Trim().ToLower() == username.Trim().ToLower());
                ThrowNoAccess(user == null ? null : UserId.From(user.ID), databaseID);
            }
            return InnerGetUserDatabaseMetadata(ud);
        }

        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/databases/{databaseID}/default-query")]
        public dynamic GetDefaultQuery(GlobalIdentifier id, int databaseID)
        {
            var resolvedUserId = LookupUserId(id);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/databases/databaseID/default-query endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", appContext.Organisation.ID, appContext.Username, resolvedUserId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // findUserDatabase reports a missing user, database or user-database link before the
            // metadata caches are touched.
            var ud = findUserDatabase(resolvedUserId, databaseID);
            // Database-wide metadata is cached by database name, while the user-specific metadata
            // below is cached per user-database entry; the default query is built from both.
            var dbMetadata = appContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(ud.Database.Name);
            var userDbMetadata = appContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(ud);
            return ud.GetDefaultQuery(dbMetadata, userDbMetadata);
        }

        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/databases/{databaseID}/fsapp")]
        [PascalCasing]// This endpoint is being depreciated. Are not allowing users to escape us with a PascalCase(forced by the client solutions). Both binding and result should match.
        public FSAppPayload FSApp(GlobalIdentifier id, int databaseID)
        {
            var resolvedUserId = LookupUserId(id);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/databases/databaseID/default-query endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", appContext.Organisation.ID, appContext.Username, resolvedUserId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            var ud = findUserDatabase(resolvedUserId, databaseID);
            // The payload is built by the FS app service from the user-database entry and the
            // current master and app contexts.
            var fsAppPayload = _fsAppService.GetFSAppPayload(ud, master, appContext);

            return fsAppPayload;
        }

        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/databases/{databaseID}/default-period")]
        public ApiDefaultPeriod GetDefaultPeriod(GlobalIdentifier id, int databaseID)
        {
            // This action does not call the shared authorisation helper; access is checked inline
            // below, after the user-database entry has been found.
            var ud = findUserDatabase(LookupUserId(id), databaseID);
            // Reading your own default period needs no right. Reading someone else's needs both
            // the right to administer that user and the user database access right; failing either
            // one gives Unauthorized.
            if (ud.UserID != master.User.ID) // This right is given implictly to the logged in user to update their own default period
            {
                if (!master.User.CanAdminister(ud.User) || !master.User.CanAdminister(Constants.Security.RightNames.UsersDatabaseAccess))
                {
                    ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, LanguageResources.Language.YouAreNotAuthorised);
                }
            }

            // The response echoes the entry's identifiers together with the database's display
            // name and the name of its default period.
            var defaultPeriod = new ApiDefaultPeriod
            {
                UserID = ud.UserID,
                DatabaseID = ud.DatabaseID,
                DatabaseName = ud.Database.DisplayName,
                DefinedPeriodID = ud.DefaultPeriodID,
                DefaultPeriodName = ud.DefaultPeriod.Name,
            };
            return defaultPeriod;
        }

        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/databases/{databaseID}/queryViewMetadata")]
        [PascalCasing]// This endpoint is being depreciated. Are not allowing users to escape us with a PascalCase(forced by the client solutions). Both binding and result should match.
        public QueryViewMetadata GetQueryViewMetadata(GlobalIdentifier id, int databaseID)
        {
            var resolvedUserId = LookupUserId(id);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/databases/databaseID/queryViewMetadata endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", appContext.Organisation.ID, appContext.Username, databaseID),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            var userDatabases = master.UserDatabases;
            // Unlike findUserDatabase, this lookup does not tell a missing user apart from a
            // missing database or missing access; all three end in the same exception message.
            var ud = userDatabases.SingleOrDefault(userDatabase => userDatabase.UserID == resolvedUserId.Value && userDatabase.DatabaseID == databaseID);
            if (ud == null)
            {
                // Thrown as a plain Exception rather than a NotFound or NotAuthorised exception,
                // so the status code is whatever the legacy exception filter gives general
                // exceptions.
                throw new Exception(LanguageResources.Language.UserOrDatabaseDoesNotExistOrUserDoesNotHaveAccessToDatabase);
            }

            // The metadata object is built from the master context, the cache, the user-database
            // entry, the calendar and a setting read from the app context.
            return new QueryViewMetadata(master, appContext.Cache, ud, Calendar, new NextGenModesSetting(appContext));
        }

        /// <summary>
        /// Get user database metadata
        /// </summary>
        /// <param name="id">User ID</param>
        /// <param name="databaseID">Database ID</param>
        /// <returns>User database metadata</returns>
        [DorlavexWebApiAuthoriseAnonymousFilter]
        [CacheControl(int.MaxValue)]
        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/databases/{databaseID}/metadata")]
        [PascalCasing]  // Also rename supporting fields like BusinessStructures as this value contains json marshalled directly onto the client.
        public UserDatabaseMetadata GetUserDatabaseMetadata(GlobalIdentifier id, int databaseID)
        {
            var resolvedUserId = LookupUserId(id);

            // The same lookup as the username endpoint, but matched on the resolved internal user
            // ID instead of a username.
            var ud = master.UserDatabases.Include(ud => ud.Database).Include(ud => ud.User).SingleOrDefault(ud => ud.DatabaseID == databaseID && ud.User.ID == resolvedUserId.Value);
            if (ud == null)
            {
                // Throws the NotFound or NotAuthorised exception that matches which part is
                // missing.
                ThrowNoAccess(resolvedUserId, databaseID);
            }
            return InnerGetUserDatabaseMetadata(ud);
        }

        [LegacyExceptionFilter]
        [HttpPut, Route("{id}/databases/{databaseID}/default-period")]
        public ApiDefaultPeriod SetDefaultPeriod(GlobalIdentifier id, int databaseID, [FromBody] int definedPeriodID)
        {
            // Same inline rule as GetDefaultPeriod: you may change your own default period, while
            // changing another user's needs both the administer-user right and the user database
            // access right.
            var ud = findUserDatabase(LookupUserId(id), databaseID);
            if (ud.UserID != master.User.ID) // This right is given implictly to the logged in user to update their own default period
            {
                if (!master.User.CanAdminister(ud.User) || !master.User.CanAdminister(Constants.Security.RightNames.UsersDatabaseAccess))
                {
                    ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, LanguageResources.Language.YouAreNotAuthorised);
                }
            }
            // definedPeriodID is taken from the request body as it is and saved right away; the
            // response below is built from the entity after the save.
            ud.DefaultPeriodID = definedPeriodID;
            master.SaveChanges();

            var defaultPeriod = new ApiDefaultPeriod
            {
                UserID = ud.UserID,
                DatabaseID = ud.DatabaseID,
                DatabaseName = ud.Database.DisplayName,
                DefinedPeriodID = ud.DefaultPeriodID,
                DefaultPeriodName = ud.DefaultPeriod.Name,
            };
            return defaultPeriod;
        }

        /// <summary>
        /// Returns the cached metadata for the user-database entry, opening a SQL connection scope
        /// for that entry's database around the cache call so that a cache miss can build the value
        /// inside it.
        /// </summary>
        private UserDatabaseMetadata InnerGetUserDatabaseMetadata(UserDatabase userDatabase)
        {
            // The using block disposes of the connection object as soon as the cache returns,
            // whether or not the value had to be built.
            using (DorlavexMaster.SqlConnection(userDatabase.Database.Name))
            {
                return appContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
            }
        }

        /// <summary>
        /// Works out why a user-database lookup came back empty, checking in order: user, then
        /// database, then the link. Example: an unknown user with an existing database gives
        /// UserDoesNotExist, even though the link is also missing.
        /// </summary>
        private void ThrowNoAccess(UserId? userID, int databaseID)
        {
            // A null userID (no user with the requested name) and an ID with no user row both
            // count as a missing user.
            if (userID == null || master.Users.Find(userID.Value.Value) == null)
            {
                throw new NotFoundException(LanguageResources.Language.UserDoesNotExist);
            }

            if (master.Databases.Find(databaseID) == null)
            {
                throw new NotFoundException(LanguageResources.Language.DatabaseDoesNotExist);
            }

            // Both the user and the database exist at this point, so a missing link means the user
            // lacks access; that case is NotAuthorised rather than NotFound.
            if (!master.UserDatabases.Any(ud => ud.UserID == userID.Value.Value && ud.DatabaseID == databaseID))
            {
                throw new NotAuthorisedException(LanguageResources.Language.UserDoesNotHaveAccessToDatabase);
            }
        }

        /// <summary>
        /// Finds the link between a user and a database, reporting each failure with NotFound
        /// through ThrowExceptionWithMessage in the order user, database, link. Several actions
        /// here depend on getting a non-null entry back.
        /// </summary>
        private UserDatabase findUserDatabase(UserId userID, int databaseID)
        {
            // SingleOrDefault on the ID means a missing user gives null here rather than an
            // exception.
            var user = master.Users.SingleOrDefault(u => u.ID == userID.Value);
            if (user == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.UserDoesNotExist);
            }

            if (master.Databases.Find(databaseID) == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.DatabaseDoesNotExist);
            }

            // The link is searched among the user's own UserDatabases collection, not by a
            // separate query on the set.
            var ud = user.UserDatabases.SingleOrDefault(ud => ud.DatabaseID == databaseID);
            if (ud == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.UserDoesNotHaveAccessToDatabase);
            }
            return ud;
        }

        /// <summary>
        /// Gets the defined periods for the given database and user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="databaseId"></param>
        /// <returns></returns>
        [LegacyExceptionFilter]
        [HttpGet, Route("{userId}/databases/{databaseId}/defined-periods")]
        public IEnumerable<DefinedPeriod> GetDefinedPeriods(GlobalIdentifier userId, int databaseId)
        {
            var resolvedUserId = LookupUserId(userId);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/databases/databaseID/defined-periods endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", appContext.Organisation.ID, appContext.Username, databaseId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // The stored periods for this database and resolved user are mapped to API models,
            // with user IDs written through the global identifier lookup.
            var periods = DefinedPeriods.GetAllForDatabaseAndUser(databaseId, resolvedUserId.Value);
            return DefinedPeriodMapper.ModelToWebApiMany(periods, GlobalIdentifierLookup);
        }

        /// <summary>
        /// Update an existing Defined Period or create a new one.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="databaseId"></param>
        /// <param name="definedPeriod">
        /// If ID is null a new Defined Period will be created.
        /// If ID is passed in then the Defined Period with that ID will be updated.
        /// </param>
        /// <returns>Always hands back the database that was created or updated.</returns>
        [LegacyExceptionFilter]
        [HttpPost, Route("{userId}/databases/{databaseId}/defined-periods")]
        public IHttpActionResult PostDefinedPeriod(GlobalIdentifier userId, int databaseId, DefinedPeriod definedPeriod)
        {
            var resolvedUserId = LookupUserId(userId);

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users/id/databases/databaseID/defined-periods post endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", appContext.Organisation.ID, appContext.Username, databaseId),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // The route values overwrite whatever database and user the body carried, so a period
            // is always saved against the database and user in the URL.
            definedPeriod.DatabaseID = databaseId;
            definedPeriod.UserID = userId;

            var user = master.Users.Find(resolvedUserId.Value);
            if (user == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.UserDoesNotExist);
            }

            // The user must already have access to the database; defined periods are not created
            // for databases the user cannot see.
            var userDatabase = user.UserDatabases.FirstOrDefault(ud => ud.DatabaseID == definedPeriod.DatabaseID);
            if (userDatabase == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.UserDoesNotHaveAccessToDatabase);
            }

            // Validation runs in this order: name present, no single quote, name unique for this
            // user and database. The first failure is reported against the Name field.
            if (string.IsNullOrWhiteSpace(definedPeriod.Name))
            {
                ThrowExceptionForInvalidModel("Name", LanguageResources.Language.NameIsRequired);
            }

            // Any single quote in the name is rejected, for example "Q1 '24".
            if (definedPeriod.Name.Contains("'"))
            {
                ThrowExceptionForInvalidModel("Name", LanguageResources.Language.NameCannotContainASingleQuote);
            }

            // The period's own ID is passed to the uniqueness check along with the name, database
            // and user.
            if (DefinedPeriods.IsUserDefinedPeriodNameUsed(definedPeriod.Name, userDatabase.DatabaseID, definedPeriod.ID, resolvedUserId.Value))
            {
                ThrowExceptionForInvalidModel("Name", LanguageResources.Language.NameMustBeUnique);
            }
            var model = DefinedPeriodMapper.WebApiToModel(definedPeriod, GlobalIdentifierLookup);
            // ID 0 means a new period and anything else updates the existing one, so a client that
            // sends no ID creates a period because of the int default.
            if (definedPeriod.ID == 0)
            {
                DefinedPeriods.Create(model);
            }
            else
            {
                DefinedPeriods.Update(model);
            }

            // when a defined period is updated we need to flush the cache because we might need to remove it from the udm model
            appContext.Cache.UserDatabaseMetadataCache.Clear(databaseId, resolvedUserId.Value);
            // The user-database metadata is cleared only for this database and user, but every
            // entry in the query result cache is cleared.
            appContext.Cache.QueryResultCache.Clear();

            var returnDefinedPeriod = DefinedPeriodMapper.ModelToWebApi(model, GlobalIdentifierLookup);
            return Ok(returnDefinedPeriod);
        }

        /// <summary>
        /// Returns all users
        /// </summary>
        /// <returns></returns>
        [DorlavexExceptionFilter]
        [HttpGet, Route("")]
        public IEnumerable<LegacyApiUser> GetAll(bool includeDatabaseIDs = false)
        {

            // Listing every user needs only the right to administer some users, checked through
            // the same delegate-and-flag helper.
            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => UserAuthoriser.AuthoriseCanAdministerSomeUsers(),
                logUnauthorisedCaller: () => Logger.Warn("api/legacy/users (getALL) endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}", appContext.Organisation.ID, appContext.Username),
                FeatureFlagRepository.Feature_LegacyApiAuthN
            );

            // This warning is written on every call to this endpoint.
            Logger.Warn("GetAll endpoint is being depreciated, please don't use this endpoint" +
                        "Requested by {organisation.id} and user: {username}", appContext.Organisation.ID, appContext.Username);
            // Reads all users with no per-user authorisation filter and maps them lazily; database
            // IDs are attached only when includeDatabaseIDs is true.
            return appContext.Master.Users.WithoutAuth_GetAll()
                                          .Select(u => ContextToApi(u, includeDatabaseIDs));
        }

        /// <summary>
        /// Get users - used by Admin screen
        /// </summary>
        /// <param name="request"></param>
        /// <returns>List of users</returns>
        [DorlavexExceptionFilter]
        [HttpGet, Route("get-all-for-administration")]
        public IEnumerable<LegacyApiUser> GetAllForAdministration([FromUri] ApiUserRequest request)
        {
            // Model binding from the query string can produce null, for example on a request with
            // no query string, so null is rejected with BadRequest.
            if (request == null)
            {
                throw new BadRequestException("Missing request parameters");
            }

            // True when the sort column is a property of the API model but not of the stored user,
            // meaning the value only exists after mapping, so sorting and paging must happen
            // afterwards in memory.
            var shouldFilterAndSortInPageResponse = typeof(LegacyApiUser).HasProperty(request.SortColumn)
                                                    && !typeof(Master.Models.User).HasProperty(request.SortColumn);
            // Detects sort columns of the form databases.<id>.defaultPeriodID. The regex dots
            // match any character and the pattern is not anchored, so the column only has to
            // contain such a sequence.
            var shouldFilterAndSortAfterPageResponse = !string.IsNullOrWhiteSpace(request.SortColumn) && Regex.IsMatch(request.SortColumn, @"databases.(\d+).defaultPeriodID");
            // When sorting must happen after mapping, a fresh PageRequest replaces the caller's,
            // so the query does not use the caller's sort column or page. Search and the group,
            // territory and team filters are applied in both cases.
            var usersData = appContext.Master.Users.GetAllForAdministration(
                                shouldFilterAndSortInPageResponse || shouldFilterAndSortAfterPageResponse ? new PageRequest() : request,
                                request.Search,
                                request.Group,
                                request.Territory,
                                request.Team);

            // The total-count header comes from the query result, before any paging done in memory
            // below.
            AddEnumerableHeaders(usersData.TotalCount);


            // One profile cache is shared by every user mapped in this call, so profiles can be
            // looked up by ID without repeating work for users who share one.
            var profileCache = new ProfileCache {Profiles = new Dictionary<int, Master.Models.Profile>()};
            // includeDatabaseIDs is passed as false; database data is attached only when the
            // request asks for default periods or restriction flags.
            var users = usersData.Results.Select(u => ContextToApi(u, false, request.IncludeProfileName, request.IncludeDatabasesDefaultPeriodID, request.IncludeDatabasesHasRestriction, profileCache));

            // The caller's paging and sort are applied to the mapped users, which works because
            // the sort column exists on LegacyApiUser.
            if (shouldFilterAndSortInPageResponse)
            {
                users = users.AsQueryable().ApplyPageRequest((PageRequest) request);
            }

            if (shouldFilterAndSortAfterPageResponse)
            {
                // Takes the database ID from the middle of the column name: for
                // "databases.12.defaultPeriodID", Split('.')[1] is "12", so users are ordered by
                // their default period for database 12.
                var databaseID = int.Parse(request.SortColumn.Split('.')[1]);
                // Users without that database, or without Databases filled in because
                // IncludeDatabasesDefaultPeriodID was false, get a null key and are ordered
                // alongside each other.
                users = request.SortDescending
                            ? users.OrderByDescending(u => u.Databases?.SingleOrDefault(ud => ud.ID == databaseID)?.DefaultPeriodID)
                            : users.OrderBy(u => u.Databases?.SingleOrDefault(ud => ud.ID == databaseID)?.DefaultPeriodID);
                // The sort column is cleared after ordering so that the ApplyPageRequest call
                // below gets no sort column and pages over the order already set.
                request.SortColumn = null;
                users = users.AsQueryable().ApplyPageRequest((PageRequest) request);
            }

            return users;
        }

        /// <summary>
        /// Get users - used by select lists where speed is required
        /// </summary>
        /// <param name="getAllUsers">flag to show text for all users</param>
        /// <returns></returns>
        [DorlavexExceptionFilter]
        [HttpGet, Route("get-all-for-display")]
        public IEnumerable<DisplayUser> GetAllForDisplay(bool getAllUsers = false, bool includeDatabaseIDs = false)
        {
            // Each display user needs its own query for database IDs in ContextToDisplayApi, so
            // the number of database queries grows with the number of users returned.
            return appContext.Master.Users.GetAllForDisplay(getAllUsers)
                                          .Select(ContextToDisplayApi);
        }

        /// <summary>
        /// Delete a user's home dashboard
        /// </summary>
        /// <param name="id">The ID of the user</param>
        /// <returns>No content response</returns>
        [LegacyExceptionFilter]
        [HttpDelete, Route("{id}/home-dashboard")]
        public void DeleteHomeDashboard(GlobalIdentifier id)
        {
            UserId resolvedUserId = LookupUserId(id);

            // The user is checked for existence before authorisation, so an unknown ID gives
            // NotFound whatever the caller's rights are.
            var user = master.Users.Find(resolvedUserId.Value);
            if (user == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.UserDoesNotExist);
            }

            // Clearing another user's home dashboard needs the right to administer that user.
            UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId);

            // Setting the ID to null removes the home dashboard without touching the dashboard
            // itself.
            user.HomeDashboardID = null;

            master.SaveChanges();
        }

        /// <summary>
        /// Gets the recent items for a user
        /// </summary>
        /// <param name="id"></param>
        /// <param name="skip">use 0 to skip no items, defaults to 0</param>
        /// <param name="take">use 0 to  get an unlimited count, defaults to 0</param>
        /// <returns></returns>
        /// <remarks> This endpoint is not thread safe race conditions are present where the same resource (eg report) can appear twice in the response of different calls in very quick succession.</remarks>
        [LegacyExceptionFilter]
        [HttpGet, Route("{id}/recent-items")]
        public IEnumerable<dynamic> GetRecentItems(GlobalIdentifier id, int skip = 0, int take = 0)
        {
            // Resolves the global identifier and hands over to the internal overload, which can
            // also be called with a UserId that is already resolved.
            var resolvedUserId = LookupUserId(id);
            return GetRecentItems(resolvedUserId, skip, take);
        }

        /// <summary>
        /// Marked NonAction so Web API does not expose this overload as a second endpoint.
        /// </summary>
        [System.Web.Http.NonAction]
        internal IEnumerable<dynamic> GetRecentItems(UserId id, int skip, int take)
        {
            // Only the requesting user's own recent items can be read; any other ID is a
            // BadRequest.
            if (id.Value != AuthorisationRequestor.ID)
            {
                throw new BadRequestException("'id' must be the requesting user's ");
            }
            // The items are read for the current user, not for the id argument; the check above is
            // what keeps the two the same.
            var recentLogins = LogRecent.GetRecentItemsForCurrentUser(skip, take);
            // The enumerable headers are set from the Count of what the log context returned for
            // this skip and take.
            AddEnumerableHeaders(recentLogins.Count);
            // Each entry is projected to an anonymous object with only the entity ID, type,
            // last-opened time, title and finance flag.
            return recentLogins.Select(lr => new
            {
                lr.EntityID,
                EntityType = lr.EntityType,
                lr.LastOpened,
                lr.Title,
                lr.IsFinance
            });
        }

        /// <summary>
        /// Update an existing user or create a new one. The user name must be unique and only specify one of an id or a username. Not both.
        /// </summary>
        /// <returns>Object with one element. If HTTP status = 200 and element "valid" is true then the user was updated or created
        /// If the element "valid" is false then the error for the id value in that element.</returns>
        [LegacyExceptionFilter]
        [HttpPost, Route("save")]
        public dynamic SaveUser(SaveUserModel userModel)
        {
            // The caller must be able to administer some users, and the licence key must be valid,
            // before anything in the model is read.
            UserAuthoriser.AuthoriseCanAdministerSomeUsers();

            if (!LicenceSettings.IsLicenceKeyValid())
            {
                throw new BadRequestException(LanguageResources.Language.LicenceKeyIsInvalid);
            }

            try
            {
                string newUserPassword = null;
                // Super users may change a partner user's licence type; for anyone else a partner
                // user's licence type is kept.
                var canAdminister = AuthorisationRequestor.IsSuperUser();
                var isNewUser = userModel.UserID == 0;
                var isPartnerUser = userModel.DorlavexLicence == "Partner";
                var preventChangingLicenceType = !canAdminister && isPartnerUser;

                // Each early return below sends a Valid=false result naming the offending field
                // instead of throwing.
                if (userModel.IsTemplate && isPartnerUser)
                {
                    return InvalidResult("TemplateUser", LanguageResources.Language.TemplateUserCannotHavePartnerLicence);
                }

                // A user cannot turn their own account into a template user.
                if (userModel.IsTemplate && master.User.ID == userModel.UserID)
                {
                    return InvalidResult("TemplateUser", LanguageResources.Language.YouCannotSetYourselfToTemplateUser);
                }

                // The reserved-username test on the new name must agree with the stored user's
                // reserved flag. A new user (ID 0 finds nothing, so false) with a reserved name
                // gives true XOR false and is refused, and renaming a reserved user to an ordinary
                // name gives false XOR true and is refused as well.
                if (userModel.UserName.IsDorlavexUsername() ^ (master.Users.Find(userModel.UserID)?.IsDorlavex ?? false))
                {
                    return InvalidResult(nameof(userModel.UserName), LanguageResources.Language.DorlavexUsernameIsReserved);
                }

                // New partner users are created by their own helper and returned at once, so none
                // of the email, profile, login-reset or notification steps below run for them.
                if (isNewUser && isPartnerUser)
                {
                    var partnerUser = new CreatePartnerUser(Settings, appContext.Master.Users, AuthorisationRequestor, appContext.Master.CustomActions)
                                                            .Create(userModel);

                    return Json(partnerUser, GlobalIdentifierLookup.AsSerializerSettings());
                }

                // Creates or loads the user entity; for new users the generated password comes
                // back through the ref argument and is used later for the sign-in email.
                var user = CreateOrUpdateUser.Apply(appContext.Master, master, LicenceRequestValidator, userModel, GuidProvider, isNewUser, isPartnerUser, preventChangingLicenceType, ref newUserPassword, UserContext);

                // I'm not sure if there is a special meaning of an empty or blank email address - but a null value means we don't have it
                if (String.IsNullOrWhiteSpace(userModel.Email))
                {
                    // Blank or whitespace emails are stored as null, which happens before the
                    // uniqueness check, so several users can all have no email.
                    userModel.Email = null;
                }

                // Email uniqueness is enforced only while the non-unique-email flag is off, and
                // never for template users.
                if (!FeatureFlagRepository.Feature_NonUniqueEmail && !userModel.IsTemplate && master.IsEmailInUse(userModel.Email, user))
                {
                    return InvalidResult(nameof(userModel.Email), LanguageResources.Language.EmailMustBeUnique);
                }

                // The old email is read before the model is mapped onto the entity, because
                // mapping overwrites it and the change event needs both values.
                var oldEmail = user.Email;
                var newEmail = userModel.Email;

                MapModelToUserEntity.Map(master, userModel, user, isNewUser, LicenceSettings.IsCRMEnabled);

                //Load the profileid for logging updates without the potential for race conditions, that erm might be because I added it after this entity was instanciated, dont know.
                var previousProfileID = user.ProfileID;

                // Profile and settings are changed only when the caller holds the users-profiles
                // right or the user is being given the viewer licence.
                if (AuthorisationRequestor.CanAdminister(Constants.Security.RightNames.UsersProfiles) || userModel.DorlavexLicence == DorlavexLicenceTypes.VIEWER) //  Functional Analysis21 User Roles & Profiles Section 4.1
                {
                    var newSettings = userModel.Settings ?? new Dictionary<string, bool>();

                    // A change of profile is checked against whether the caller can assign the new
                    // profile; an unchanged profile leads to the settings check instead.
                    if (userModel.ProfileID != null && userModel.ProfileID != previousProfileID)
                    {
                        if (!UserAuthoriser.CurrentUserCanAssignProfile(userModel.ProfileID.Value))
                        {
                            throw new NotAuthorisedException(LanguageResources.Language.InsufficientPrivileges);
                        }
                    }
                    else if (newSettings.Count > 0)
                    {
                        // The settings check runs only when the new settings add restricted
                        // settings beyond those of the user's current profile; a user with no
                        // profile is compared against an empty set.
                        if (GetRestrictedProfileSettingsBeingAdded.ForDictionaries(user.Profile?.Settings ?? new Dictionary<string, bool>(), userModel.Settings).Count > 0)
                        {
                            if (!UserAuthoriser.CurrentUserCanAssignProfileSettings(newSettings))
                            {
                                throw new NotAuthorisedException(LanguageResources.Language.InsufficientPrivileges);
                            }
                        }
                    }

                    // Applies the profile ID and settings for the licence type; a null model
                    // settings dictionary has already been replaced by an empty one.
                    UpdateUserProfile.Update(isNewUser, userModel.DorlavexLicence, newSettings, userModel.ProfileID, user, master.Profiles);
                }

                if (isNewUser) //if it is a new user
                {
                    master.AddUserCreatedLog(user);
                }

                // Login attempts are reset on every save of a non-partner user, and this is saved
                // together with the user changes below.
                UserLoginAttemptContext.ResetLoginAttempts(Username.From(user.Username));

                // The first save writes the user; the steps after it depend on the saved entity.
                master.SaveChanges();

                // Locking an existing user also ends all of that user's sessions; new users have
                // none to end.
                if (!isNewUser && userModel.IsLocked)
                {
                    SessionContext.EndAllForUsers(new[] {user});
                }

                // For existing users only, a valid change of email raises an event carrying the
                // display name (falling back to the username when Name is blank) and writes an
                // audit entry.
                if (Master.Contexts.UserContext.HasUsersEmailAddressBeenUpdatedAndIsValid(oldEmail, newEmail) && !isNewUser)
                {
                    appContext.Events.Notify(new UserEmailChangedEvent(appContext.Subdomain, newEmail, oldEmail, String.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name, user.Language));
                    AuditLogger.LogEmailChangedAndPersist(user, oldEmail, newEmail);
                }

                // The profile change log is added after the first save and needs a second
                // SaveChanges of its own.
                if (!isNewUser)
                {
                    if (previousProfileID != user.ProfileID)
                    {
                        master.AddUserFieldUpdatedLog(user, "Profile", previousProfileID.ToString(), user.ProfileID.ToString());
                        master.SaveChanges();
                    }
                }

                // The sign-in email is sent only for new users, using the password produced by
                // CreateOrUpdateUser.Apply.
                if (userModel.EmailDetails && isNewUser)
                {
                    SendEmailSignInDetails.Send(user, newUserPassword);
                }

                // A successful save returns the global identifier and CRM licence and has no Valid
                // field; only failures carry Valid=false.
                return Json(new
                {
                    GlobalID = GlobalIdentifierLookup.ToGlobalId<UserId>(user.ID),
                    user.CRMLicence
                });
            }
            catch (UserValidationException ex)
            {
                // Validation failures raised while creating or mapping the user become a
                // Valid=false result naming the field; other exceptions go to the exception
                // filter.
                return InvalidResult(ex.Property, ex.Message);
            }
        }

        /// <summary>
        /// Builds the failure shape used by SaveUser. For example, InvalidResult("Email", msg)
        /// serialises to {"Valid": false, "Email": msg}.
        /// </summary>
        private JsonResult<Dictionary<string, object>> InvalidResult(string property, string message)
        {
            var modelState = new Dictionary<string, object>()
            {
                {"Valid", false},
                {property, message}
            };
            return Json(modelState);
        }

        /// <summary>
        /// Sets the default dashboard for the user.
        /// </summary>
        /// <param name="id">Specify the userID for this parameter</param>
        /// <param name="dashboardID">Specify the dashboardID for this parameter</param>
        /// <returns>No content response</returns>
        [LegacyExceptionFilter]
        [HttpPut, Route("{id}/home-dashboard")]
        public void PutHomeDashboard(GlobalIdentifier id, [FromBody] int dashboardID)
        {
            // Checks run in this order: user exists, caller may administer the user, dashboard
            // exists, user may view it. The first failure stops the request.
            var resolvedUserId = LookupUserId(id);

            var user = master.Users.Find(resolvedUserId.Value);
            if (user == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.UserDoesNotExist);
            }

            // Setting another user's home dashboard needs the right to administer that user.
            UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId);

            var dashboard = master.Dashboards.Find(dashboardID);
            if (dashboard == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, LanguageResources.Language.DashboardDoesNotExist);
            }
            // Visibility is checked for the target user, not for the caller, because that user is
            // the one who will open the dashboard.
            if (!dashboard.IsAuthorised(user))
            {
                ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, LanguageResources.Language.YouAreNotAuthorisedToViewThisDashboard);
            }
            user.HomeDashboardID = dashboardID;

            master.SaveChanges();
        }

        /// <summary>
        /// Gets the details a user has access to. (ViewName/Database in the left panel of the User Restrictions screen)
        /// </summary>
        [HttpPost, DorlavexExceptionFilter, Route("bulk-update-database-restrictions-user-details")]
        public List<UserDetails> DatabaseRestrictionUserDetailsView(RestrictionViewRequest request)
        {
            // The shared helper returns null instead of a users-and-database pair when it can't
            // produce one, and then the action returns null without querying.
            var usersAndDb = GetUsersAndDatabaseForRestrictionViewRequest(request);
            if (usersAndDb == null)
            {
                return null;
            }
            // The tuple holds the users and the database ID that the restriction query below
            // needs.
            var (users, databaseID) = usersAndDb.Value;
            var details = appContext.Master.RestrictionSummaries.GetUserRestrictionDetailsForUsersAndDatabase(users, databaseID,
                            request.TreatNoAccessAsDefaultAccess);
            return details;
        }

        /// <summary>
        /// Gets the assignments and hierarchy of the users permissions for a sub Database.
        /// </summary>
        [HttpPost, DorlavexExceptionFilter, Route("bulk-update-subdatabase-assignments")]
        public SubDatabaseAssignmentDetails SubDatabaseAssignments(SubDatabaseAssignmentRequest request)
        {
            var usersAndDb = GetUsersAndDatabaseForRestrictionViewRequest(request);
            if (usersAndDb == null)
            {
                return null;
            }
            var (users, databaseID) = usersAndDb.Value;
            var assignments = appContext.Master.RestrictionSummaries.GetAssignmentsForUsersAndSubDatabase(
                users,
                databaseID,
                request.SubDatabaseName,
                request.TreatNoAccessAsDefaultAccess);

            return assignments;
        }

        /// <summary>
        /// Gets the permissions on item type : name for several users.
        /// </summary>
        [HttpPost, DorlavexExceptionFilter, Route("bulk-update-database-restrictions-item-visibility")]
        public ItemVisibilityDetails DatabaseRestrictionItemVisibilityView(ItemVisibilityViewRequest request)
        {
            var usersAndDb = GetUsersAndDatabaseForRestrictionViewRequest(request);
            if (usersAndDb == null)
            {
                return null;
            }
            var (users, databaseID) = usersAndDb.Value;

            var details = appContext.Master.RestrictionSummaries.GetRestrictionItemVisibilitiesForUsersAndDatabase(
                users,
                databaseID,
                request.ItemType,
                request.ItemName,
                request.TreatNoAccessAsDefaultAccess);

            return details;
        }

        /// <summary>
        /// Get the restriction view summary where there is only one item per view/database
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost, DorlavexExceptionFilter, Route("bulk-update-database-restrictions-summary")]
        public BulkRestrictionSummary BulkUpdateDatabaseRestrictionView(RestrictionViewRequest request)
        {
            var usersAndDb = GetUsersAndDatabaseForRestrictionViewRequest(request);
            if (usersAndDb == null)
            {
                return null;
            }
            var (users, databaseID) = usersAndDb.Value;

            var subDatabases = new List<string>();
            // A separate master instance is created and disposed here; inside this block the name
            // master refers to it, not to the request's context.
            using (var master = DorlavexMaster.Instance())
            {
                var db = master.Databases.Find(databaseID);
                using (var sqlCon = DorlavexMaster.SqlConnection())
                {
                    // The sub-database names are read over a dedicated SQL connection, which is
                    // disposed as soon as the list has been read.
                    subDatabases = db.GetSubDatabases(sqlCon);
                }
            }

            // The summary query takes only user IDs, unlike the other restriction views, which
            // take the user objects.
            var summary = appContext.Master.RestrictionSummaries.GetRestrictionSummaryForUsersAndDatabase(
                users.Select(u => u.ID).ToList(),
                databaseID,
                subDatabases,
                request.TreatNoAccessAsDefaultAccess
            );

            return summary;
        }

        /// <summary>
        /// Used by the user administration screen to assign multiple users to a single folder
        /// </summary>
        /// <param name="model"></param>
        /// <returns>Object with one element that is true if the update has been completed</returns>
        [HttpPut, DorlavexExceptionFilter, Route("bulk-update")]
        public dynamic BulkUpdate(BulkUpdateModel model)
        {
            // Bulk updates need the administration right; rights for individual fields are checked
            // again for each user inside the loop.
            AuthorisationRequestor.Authorise(Constants.Security.RightNames.Administration);

            // A bad licence key is thrown as a plain Exception here, unlike SaveUser's BadRequest.
            if (!LicenceSettings.IsLicenceKeyValid())
            {
                throw new Exception(LanguageResources.Language.LicenceKeyIsInvalid);
            }


            if (!string.IsNullOrWhiteSpace(model.DorlavexLicence))
            {
                // Counts the listed users whose licence would actually change. For example, with
                // five IDs of which two already have the requested licence, 3 is checked against
                // the remaining licence capacity.
                var numberOfUsersToChangeToView = MasterEntities.EFUsers.Count(u => model.UserIDs.Contains(u.ID) && u.DorlavexLicence != model.DorlavexLicence);
                if (!LicenceSettings.CanAddUsersWithDorlavexLicence(numberOfUsersToChangeToView, model.DorlavexLicence))
                {
                    throw new NotValidException(typeof(BulkUpdateModel).Name, nameof(model.DorlavexLicence), "License Count Exceeded");
                }
            }

            if (model.CrmLicence == true)
            {
                // Only listed users without a CRM licence need a new one, so only they are
                // counted.
                var numberOfUsersWithoutCrm = MasterEntities.EFUsers.Count(u => model.UserIDs.Contains(u.ID) && u.CRMLicence == false);
                if (!LicenceSettings.CanAddUsersWithCRMLicence(numberOfUsersWithoutCrm))
                {
                    throw new NotValidException(typeof(BulkUpdateModel).Name, nameof(model.CrmLicence), LanguageResources.Language.CRM_LICENCE_COUNT_EXCEEDED);
                }
            }

            if (model.RebatesLicence == true)
            {
                var numberOfUsersWithoutCrm = MasterEntities.EFUsers.Count(u => model.UserIDs.Contains(u.ID) && u.RebatesLicence == false);
                if (!LicenceSettings.CanAddUsersWithRebatesLicence(numberOfUsersWithoutCrm))
                {
                    throw new NotValidException(typeof(BulkUpdateModel).Name, nameof(model.RebatesLicence), LanguageResources.Language.REBATES_LICENCE_COUNT_EXCEEDED);
                }
            }

            // Assigning a profile is checked once for the whole request, before any user is
            // changed.
            if (model.Profile != null)
            {
                if (!UserAuthoriser.CurrentUserCanAssignProfile(model.Profile.Value))
                {
                    throw new NotAuthorisedException(LanguageResources.Language.InsufficientPrivileges);
                }
            }

            // Every change below runs in one transaction; if anything throws before Commit,
            // disposing the transaction without committing rolls it back.
            using (var transaction = MasterEntities.Database.BeginTransaction())
            {
                // First throws if no profile is named "Viewer", which stops the whole update
                // before any user is touched.
                var viewerProfileID = MasterEntities.Profiles.First(p => p.Name == "Viewer").ID;
                // Users are loaded from the listed IDs; IDs with no user row are skipped because
                // they match nothing.
                foreach (var user in GetFilteredUsers())
                {
                    // Users the caller may not administer are skipped without an error, so the
                    // success result doesn't mean every listed user was changed.
                    if (!UserAuthoriser.CurrentUserCanAdministerUser(UserId.From(user.ID)))
                    {
                        continue;
                    }

                    // Callers with the external licence cannot lock accounts or change detailed
                    // logging, and nobody can lock their own account or change their own licence
                    // here.
                    var loggedInUserExternal = master.User.DorlavexLicence == DorlavexLicenceTypes.EXTERNAL;
                    var loggedInIsEditingSelf = master.User.ID == user.ID;

                    // Group, territory and team change only for callers with the all-users
                    // administration right; null in the model means leave the field as it is.
                    if (AuthorisationRequestor.IsAuthorised(Constants.Security.RightNames.Administration_AllUsers)) // Functional Analysis21 User Roles & Profiles Section 4.1
                    {
                        if (model.Group != null)
                        {
                            AuditLogger.Update(() => user.GroupName, model.Group);
                        }
                        if (model.Territory != null)
                        {
                            AuditLogger.Update(() => user.Territory, model.Territory);
                        }
                        if (model.Team != null)
                        {
                            AuditLogger.Update(() => user.Team, model.Team);
                        }
                    }

                    if (model.AccountLocked != null && !loggedInUserExternal && !loggedInIsEditingSelf)
                    {
                        AuditLogger.Update(() => user.IsLocked, model.AccountLocked.Value);
                        // Locking also ends the user's sessions at once; unlocking leaves sessions
                        // alone.
                        if (model.AccountLocked.Value)
                        {
                            SessionContext.EndAllForUsers(new[] { user });
                        }
                    }

                    // MS 1285 Show Splash should only be passed as true.
                    if (model.ShowSplash != null)
                    {
                        user.ShowSplash = model.ShowSplash.Value;
                    }

                    if (!string.IsNullOrWhiteSpace(model.DorlavexLicence) && !loggedInIsEditingSelf)
                    {
                        // The licence tested here is the user's current one, read before the next
                        // line replaces it; a current Viewer is moved onto the Viewer profile at
                        // the same time.
                        if (user.DorlavexLicence == DorlavexLicenceTypes.VIEWER)
                        {
                            AuditLogger.Update(() => user.ProfileID, viewerProfileID);
                        }

                        AuditLogger.Update(() => user.DorlavexLicence, model.DorlavexLicence);
                    }

                    if (model.CrmLicence != null)
                    {
                        AuditLogger.Update(() => user.CRMLicence, model.CrmLicence.Value);
                    }

                    if (model.IsLDAPAuthenticated != null)
                    {
                        AuditLogger.Update(() => user.IsLDAPAuthenticated, model.IsLDAPAuthenticated.Value);
                    }

                    if (model.Timezone != null)
                    {
                        AuditLogger.Update(() => user.Timezone, model.Timezone);
                    }

                    if (model.RebatesLicence != null)
                    {
                        AuditLogger.Update(() => user.RebatesLicence, model.RebatesLicence.Value);
                    }

                    // Runs after the licence update above, so users who now hold the viewer
                    // licence keep their profile; a Profile value of 0 clears the profile.
                    if (AuthorisationRequestor.IsAuthorised(Constants.Security.RightNames.Administration_UsersProfiles)) // Functional Analysis21 User Roles & Profiles Section 4.1
                    {
                        if (model.Profile.HasValue && user.DorlavexLicence != DorlavexLicenceTypes.VIEWER)
                        {
                            AuditLogger.Update(() => user.ProfileID, model.Profile == 0 ? null : model.Profile);
                        }
                    }

                    /**
                     * User Settings
                     */
                    if (model.Language != null)
                    {
                        // Language and detailed logging use the setting write that skips
                        // authorisation; the settings further down use the checked version.
                        CreateOrUpdateUserSettingWithoutAuth(user, "Language", model.Language);
                    }

                    if (model.DetailedLogs != null && !loggedInUserExternal)
                    {
                        // Stored as lowercase text, so true becomes "true" rather than
                        // bool.ToString's "True".
                        CreateOrUpdateUserSettingWithoutAuth(user, "LogQuery", model.DetailedLogs == true ? true.ToString().ToLower() : false.ToString().ToLower());
                    }

                    // A home dashboard of 0 clears it; any other ID is applied only if the user
                    // can see that dashboard, and otherwise it is ignored without an error.
                    if (model.HomeDashboardID != null && (model.HomeDashboardID == 0 || user.AllDashboards.Any(dash => dash.ID == model.HomeDashboardID)))
                    {
                        AuditLogger.Update(() => user.HomeDashboardID, model.HomeDashboardID == 0 ? null : model.HomeDashboardID);
                    }

                    /** User Settings **/
                    if (AuthorisationRequestor.IsAuthorised(Constants.Security.RightNames.Administration_Settings))
                    {
                        // Needs the administration settings right. A limit above 0 is stored,
                        // while 0 or below deletes the user's setting.
                        if (model.ChartRowLimit != null)
                        {

                            if (model.ChartRowLimit.Value > 0)
                            {
                                CreateOrUpdateUserSetting(user, "ChartRowLimit", model.ChartRowLimit.ToString());
                            }
                            else //if it's 0 and since there is no global setting, delete this user setting
                            {
                                DeleteUserSetting(user, "ChartRowLimit");
                            }
                        }

                        // Null leaves the logo path alone, and empty or whitespace deletes the
                        // setting.
                        if (model.DynamicLogoPath != null)
                        {
                            if (string.IsNullOrWhiteSpace(model.DynamicLogoPath))
                            {
                                DeleteUserSetting(user, "DynamicLogoPath");
                            }
                            else
                            {
                                CreateOrUpdateUserSetting(user, "DynamicLogoPath", model.DynamicLogoPath);
                            }

                        }

                        // Same rule as the chart row limit: a value above 0 is stored, 0 or below
                        // removes the user setting.
                        if (model.TranCount != null)
                        {
                            if (model.TranCount.Value > 0)
                            {
                                CreateOrUpdateUserSetting(user, "TranCount", model.TranCount.ToString());
                            }
                            else
                            {
                                DeleteUserSetting(user, "TranCount");
                            }
                        }
                    }
                    /** Folders **/
                    if (model.Folders != null)
                    {
                        // Folder keys are numeric strings mapped to true or false. For {"7": true,
                        // "9": false}, folder 7 is added if missing and folder 9 removed if
                        // present; int.Parse throws on a key that is not a number.
                        foreach (var folderId in model.Folders.Keys)
                        {
                            // The key is parsed again inside the lambda, once for each folder it
                            // is compared with.
                            var userFolder = user.UserFolders.SingleOrDefault(uf => uf.FolderID == int.Parse(folderId));
                            if (model.Folders[folderId] && userFolder == null)
                            {
                                var newUserFolder = new UserFolder
                                {
                                    FolderID = int.Parse(folderId),
                                    User = user
                                };
                                user.UserFolders.Add(newUserFolder);
                            }
                            else if (model.Folders[folderId] == false && userFolder != null)
                            {
                                user.UserFolders.Remove(userFolder);
                            }
                        }
                    }

                    /** Integrations **/
                    if (model.Integrations != null)
                    {
                        foreach (var integrationId in model.Integrations.Keys)
                        {
                            var userAction =
                                user.CustomActions.SingleOrDefault(i => i.ID == int.Parse(integrationId));
                            if (model.Integrations[integrationId] && userAction == null)
                            {
                                // Single throws if no custom action has the given ID, which aborts
                                // the transaction.
                                user.CustomActions.Add(MasterEntities.EFCustomActions.Single(i => i.ID == int.Parse(integrationId)));
                            }
                            else if (model.Integrations[integrationId] == false && userAction != null)
                            {
                                user.CustomActions.Remove(userAction);
                            }
                        }
                    }
                }

                // Default periods and restrictions change only for callers with the user database
                // access right, and they cover every ID in model.UserIDs, without the per-user
                // skip used in the loop.
                if (AuthorisationRequestor.IsAuthorised(Constants.Security.RightNames.Administration_UsersDatabaseAccess))
                {
                    SaveDefaultPeriods();

                    //Note : this updates all users and all the databases as it is thought that doing a db update is faster than building and then checking if the value changed.
                    var userIdsToUpdate = (model.UserIDs ?? Enumerable.Empty<int>()).Select(id => UserId.From(id)).ToImmutableList();
                    // Restriction keys are converted to database IDs; a null model list becomes
                    // empty. Restrictions are overwritten first and the incremental changes are
                    // applied after that.
                    RestrictionChangeContext.OverwriteRestrictions(userIdsToUpdate, (model.Restrictions ?? Enumerable.Empty<KeyValuePair<string, string>>())
                                                      .ToImmutableDictionary(kvp => (DatabaseId) kvp.Key, kvp => kvp.Value));
                    RestrictionChangeContext.ApplyRestrictionChanges(userIdsToUpdate, model.RestrictionChanges == null
                                                                                          ? ImmutableDictionary<DatabaseId, RestrictionChange>.Empty
                                                                                          : DomainTypeJsonConverter.Deserialize<ImmutableDictionary<DatabaseId, RestrictionChange>>(model.RestrictionChanges));
                }

                // One save for every change made in the loop and in the restriction calls, then
                // the commit.
                MasterEntities.SaveChanges(); // non brilliant, but something just makes me feel safer not doing this within the foreach loop.
                transaction.Commit();
            }

            // A fixed success shape, returned only if nothing above threw.
            return new {valid = true};

            // For each pairing of a listed user with a database in model.Periods: a positive
            // period creates or updates the user-database link, while 0 deletes an existing link
            // and so removes access. Negative values, and 0 with no link, change nothing.
            void SaveDefaultPeriods()
            {
                foreach (var (user, database, userDatabase, defaultPeriodID) in GetFilteredUsers_WithDatabasesAndDefaultPeriodID())
                {
                    if (defaultPeriodID > 0)
                    {
                        // New links are queued through the user-database context and saved by the
                        // single SaveChanges at the end.
                        if (userDatabase == null)
                        {
                            UserDatabaseContext.Create(new Master.Models.UserDatabase { DatabaseID = database.ID, UserID = user.ID, DefaultPeriodID = defaultPeriodID });
                            //don't save changes here as they are saved after the loop is completed - by design
                        }
                        else
                        {
                            userDatabase.DefaultPeriodID = defaultPeriodID;
                        }
                    }
                    else if (defaultPeriodID == 0 && userDatabase != null)
                    {
                        UserDatabaseContext.Delete(userDatabase.DatabaseID, userDatabase.UserID);
                    }
                }
            }

            // Returns the users whose IDs are in the model, materialised so the loop can change
            // them one at a time.
            IEnumerable<EFUser> GetFilteredUsers()
            {
                return MasterEntities.EFUsers.Where(user => model.UserIDs.Contains(user.ID)).AsEnumerable();
            }

            // Pairs each listed user with each database named in model.Periods, including the
            // user-database link when one exists, plus the requested period for that database.
            IEnumerable<(EFUser User, EFDatabase Database, EFUserDatabase UserDatabase, int DefaultPeriodID)> GetFilteredUsers_WithDatabasesAndDefaultPeriodID()
            {
                // Period keys become database IDs; OrEmpty turns a null Periods into an empty
                // dictionary, which gives no pairs at all.
                var periodsByDatabaseId = model.Periods.OrEmpty().ToDictionary(p => (DatabaseId)p.Key, p => p.Value);
                // Plain integer IDs are used because the first query runs in SQL and compares them
                // with integer columns.
                var primitiveDatabaseIds = periodsByDatabaseId.Keys.Select(id => id.Value).ToList();
                var filteredUsers = MasterEntities.EFUsers.Where(user => model.UserIDs.Contains(user.ID));
                // The first half runs in SQL and yields the existing links; the second half runs
                // in memory over all databases and yields the pairs with no link. For Periods
                // {"3": 5, "4": 0} and a user linked only to database 3, this gives (db 3, link,
                // 5) and (db 4, null, 0).
                return (from user
                            in filteredUsers
                        from userDatabase
                            in user.UserDatabases
                        where primitiveDatabaseIds.Contains(userDatabase.DatabaseID)
                        select new
                        {
                            User = user,
                            Database = userDatabase.Database,
                            UserDatabase = userDatabase
                        }).AsEnumerable()
                          .Union(from user
                                     in filteredUsers.AsEnumerable()
                                 from database in MasterEntities.EFDatabases.AsEnumerable()
                                 //where value is only going to be set where no user database
                                 where primitiveDatabaseIds.Contains(database.ID) && user.UserDatabases.All(ud => ud.DatabaseID != database.ID)
                                 select new
                                 {
                                     User = user,
                                     Database = database,
                                     UserDatabase = (EFUserDatabase)null
                                 })
                          .Select(item => (item.User, item.Database, item.UserDatabase, periodsByDatabaseId[DatabaseId.From(item.Database.ID)]));
            }
        }

        /// <summary>
        /// Writes a user-level setting by name through the setting context without its
        /// authorisation check.
        /// </summary>
        private void CreateOrUpdateUserSettingWithoutAuth(EFUser user, string settingName, string value)
        {
            Settings.WithoutAuth_CreateOrUpdate(new Master.Models.Setting { Name = settingName, Value = value, UserID = user.ID });
        }

        /// <summary>
        /// The same write with the setting context's normal authorisation applied.
        /// </summary>
        private void CreateOrUpdateUserSetting(EFUser user, string settingName, string value)
        {
            Settings.CreateOrUpdate(new Master.Models.Setting { Name = settingName, Value = value, UserID = user.ID });
        }

        /// <summary>
        /// Only the name and user ID are given, which are enough to pick out the setting to remove.
        /// </summary>
        private void DeleteUserSetting(EFUser user, string settingName)
        {
            Settings.Delete(new Master.Models.Setting { Name = settingName, UserID = user.ID });
        }

        /// <summary>
        /// Maps a stored user to the legacy API model. Database data is loaded only when one of the
        /// include flags asks for it, and the profile name only when requested.
        /// </summary>
        private static LegacyApiUser ContextToApi(AppContext appContext, Master.Models.User user, ProfileCache profileCache = null, bool includeDatabaseIDs = false, bool includeProfileName = false, bool includeDatabasesDefaultPeriodID = false, bool includeDatabasesHasRestriction = false)
        {
            var apiUser = new LegacyApiUser();
            // Copies the matching properties from the stored user; the fields filled in below are
            // the ones the copy does not supply.
            apiUser.CopyProperties(user);

            // Any of the three database flags loads the user's databases, so DatabaseIDs is also
            // filled when only default periods or restriction flags were requested.
            if (includeDatabaseIDs || includeDatabasesDefaultPeriodID || includeDatabasesHasRestriction)
            {
                var databases = appContext.Master.DatabaseRepository.GetAllForUser_Mini(user.ID);

                apiUser.DatabaseIDs = databases.Select(d => d.ID).ToList();
                apiUser.Databases = apiUser.DatabaseIDs.Select(id => new LegacyApiUser.Database() { ID = id }).ToList();
                if (includeDatabasesDefaultPeriodID || includeDatabasesHasRestriction)
                {
                    foreach (var database in databases)
                    {
                        // One lookup per database finds the user-database row; databases with no
                        // row keep null values and are left out of the JSON by the ShouldSerialize
                        // methods.
                        var userdb = appContext.Master.UserDatabase.FindByDatabaseIDAndUserID(DatabaseId.From(database.ID), UserId.From(user.ID));
                        if (userdb != null)
                        {
                            var userdbProp = apiUser.Databases.Single(ud => ud.ID == database.ID);
                            if (includeDatabasesDefaultPeriodID)
                            {
                                userdbProp.DefaultPeriodID = userdb.DefaultPeriodID;
                            }
                            if (includeDatabasesHasRestriction)
                            {
                                // A user counts as restricted on a database when its restriction
                                // XML is not blank.
                                userdbProp.HasRestriction = !string.IsNullOrWhiteSpace(userdb.RestrictionXml);
                            }
                        }
                    }
                }
            }

            if (includeProfileName)
            {
                if (user.ProfileID != null)
                {
                    var profile = new GetUserProfile().Handle(new GetUserProfileQuery { ProfileCache = profileCache, Profiles = appContext.Master.Profiles, UserProfileID = user.ProfileID.Value });
                    // A profile that belongs to one user is shown with the localised user-specific
                    // label instead of its name.
                    apiUser.ProfileName = profile.IsUserProfile ? LanguageResources.Language.UserSpecific : profile.Name;
                }
            }

            return apiUser;
        }

        /// <summary>
        /// Builds the lightweight entry for select lists; each call queries that user's databases.
        /// </summary>
        private DisplayUser ContextToDisplayApi(Master.Models.User user)
        {
            var databases = appContext.Master.DatabaseRepository.GetAllForUser_Mini(user.ID);
            var displayUser = new DisplayUser
            {
                ID = user.ID,
                GlobalID = user.GlobalID,
                DisplayName = user.Name,
                DatabaseIDs = databases.Select(d => d.ID).ToList()
            };

            return displayUser;
        }

        /// <summary>
        /// The argument order differs from the static overload: profileCache moves from last to
        /// third, and the call below puts it in the right place.
        /// </summary>
        private LegacyApiUser ContextToApi(Master.Models.User user, bool includeDatabaseIDs = false, bool includeProfileName = false, bool includeDatabasesDefaultPeriodID = false, bool includeDatabasesHasRestriction = false, ProfileCache profileCache = null)
        {
            return ContextToApi(appContext, user, profileCache, includeDatabaseIDs, includeProfileName, includeDatabasesDefaultPeriodID, includeDatabasesHasRestriction);
        }

        #region Models
        /// <summary>
        /// Response model for user listings. The ShouldSerialize methods below follow the
        /// Newtonsoft convention, so members that are null are left out of the JSON.
        /// </summary>
        public class LegacyApiUser
        {
            public bool CRMLicence { get; set; }
            /// <summary>
            /// A public field rather than a property; Newtonsoft still serialises it, and
            /// ShouldSerializeDatabases leaves it out when null.
            /// </summary>
            public List<Database> Databases;
            public List<int> DatabaseIDs { get; set; }
            public string Email { get; set; }
            public string Group { get; set; }

            /// <summary>
            /// The internal integer ID is written through the global identifier converter rather
            /// than as a plain number.
            /// </summary>
            [JsonConverter(typeof(GlobalIdentifierConverter<Identity.UserId>))]
            public int ID { get; set; }

            public Guid GlobalID { get; set; }
            public bool IsAdministrator { get; set; }
            public bool IsTemplate { get; set; }
            public bool IsLDAPAuthenticated { get; set; }
            public bool IsSSOAuthenticated { get; set; }
            public DateTime? LastLogin { get; set; }
            public string Name { get; set; }
            public string DorlavexLicence { get; set; }
            public string ProfileName { get; set; }
            public bool RebatesLicence { get; set; }
            public string Team { get; set; }
            public string Territory { get; set; }
            public string Username { get; set; }

            /// <summary>
            /// Per-database details; DefaultPeriodID and HasRestriction stay null unless their
            /// include flag was set, and are then omitted.
            /// </summary>
            public class Database
            {
                public int? DefaultPeriodID { get; set; }
                public bool? HasRestriction { get; set; }
                public int ID { get; set; }

                public bool ShouldSerializeDefaultPeriodID()
                {
                    return DefaultPeriodID != null;
                }

                public bool ShouldSerializeHasRestriction()
                {
                    return HasRestriction != null;
                }
            }

            public bool ShouldSerializeDatabaseIDs()
            {
                return DatabaseIDs != null;
            }

            public bool ShouldSerializeDatabases()
            {
                return Databases != null;
            }

            public bool ShouldSerializeLastLogin()
            {
                return LastLogin != null;
            }

            public bool ShouldSerializeProfileName()
            {
                return ProfileName != null;
            }
        }

        /// <summary>
        /// Minimal user shape for select lists; its ID goes through the same global identifier
        /// converter.
        /// </summary>
        public class DisplayUser
        {
            [JsonConverter(typeof(GlobalIdentifierConverter<Identity.UserId>))]
            public int ID { get; set; }

            public Guid GlobalID { get; set; }

            public string DisplayName { get; set; }

            public List<int> DatabaseIDs { get; set; }
        }

        /// <summary>
        /// Result of the default-period endpoints; UserID is converted to a global identifier when
        /// serialised.
        /// </summary>
        public class ApiDefaultPeriod
        {

            [JsonConverter(typeof(GlobalIdentifierConverter<Identity.UserId>))]
            public int UserID { get; set; }

            public int DatabaseID { get; set; }

            public string DatabaseName { get; set; }

            public int? DefinedPeriodID { get; set; }

            public string DefaultPeriodName { get; set; }
        }


        /// <summary>
        /// Body shared by the restriction views; the helper that reads it returns null when it
        /// cannot produce users and a database.
        /// </summary>
        public class RestrictionViewRequest
        {
            /// <summary>
            /// Kept as a string in the request body.
            /// </summary>
            public string DatabaseID { get; set; }

            /// <summary>
            /// The list converter turns incoming global identifiers into internal user IDs.
            /// </summary>
            [JsonConverter(typeof(GlobalIdentifierListConverter<Identity.UserId>))]
            public List<int> UserIDs { get; set; }

            public bool TreatNoAccessAsDefaultAccess { get; set; }
        }

        public class SubDatabaseAssignmentRequest : RestrictionViewRequest
        {
            public string SubDatabaseName { get; set; }
        }

        public class ItemVisibilityViewRequest : RestrictionViewRequest
        {
            public ItemType ItemType { get; set; }

            public string ItemName { get; set; }
        }

        /// <summary>
        /// Bound from the query string; the PageRequest members supply sort and paging, and the
        /// extra flags decide which mapped fields GetAllForAdministration fills in.
        /// </summary>
        public class ApiUserRequest : PageRequest
        {
            public string Group { get; set; }

            public bool IncludeDatabasesDefaultPeriodID { get; set; }

            public bool IncludeDatabasesHasRestriction { get; set; }

            public bool IncludeProfileName { get; set; }

            public string Search { get; set; }

            public string Team { get; set; }

            public string Territory { get; set; }
        }
        #endregion
    }
}
