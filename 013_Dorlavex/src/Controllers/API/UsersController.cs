/*
 * Exposes user administration over HTTP under the api/users prefix: creating, cloning, updating,
 * patching, deleting and searching users, and managing their licences, passwords, folders and
 * per-database access and metadata. Most actions first turn the route's GlobalIdentifier into an
 * ordinal user ID through LookupUserId, then call the AppContext.Master user or user-database
 * store, then read the stored record back and map it to an API model. Listing actions that report
 * Budgeting-and-Forecasting flags send each user through
 * ConvertToApiModelIncludingBFAccessPopulation, which makes one profile-settings query per user.
 * The database metadata actions build a fresh query object and handler on every request and return
 * whatever the handler produces.
 */
using Autofac.Features.OwnedInstances;
using Microsoft.AspNet.OData;
using NLog;
using NLog.Fluent;
using Dorlavex.CRM;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Permissions;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.Models.API;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Swagger;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Extensions;
using Swashbuckle.Examples;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dorlavex.Controllers.API.Users;

namespace Dorlavex.Controllers.API
{
    
    /// <summary>
    /// Both Swagger versions are declared at class level; actions such as GetFolders and PutLicence
    /// narrow their own documentation to the internal version only.
    /// </summary>
    [RoutePrefix("api/users")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
    public class UsersController : BaseApiController
    {
        /// <summary>
        /// Dependencies supplied through the constructor; the actions also use the inherited
        /// AppContext for the user stores, the cache and the organisation.
        /// </summary>
        private IProfileSettingContext ProfileSettings { get; }
        private ILicenceSettingContext LicenceSettings { get; }
        private ISystemSettingRepository SystemSettings { get; }
        private IFolderContext Folders { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IUserAuthoriser UserAuthoriser { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }

        public UsersController(
            IProfileSettingContext profileSettings,
            ILicenceSettingContext licenceSettings,
            ISystemSettingRepository systemSettings,
            IFolderContext folders,
            IAuthorisationRequestor authorisationRequestor,
            IUserAuthoriser userAuthoriser,
            IDatabaseRepository databaseRepository,
            IFeatureFlagRepository featureFlagRepository)
        {
            ProfileSettings = profileSettings;
            LicenceSettings = licenceSettings;
            SystemSettings = systemSettings;
            Folders = folders;
            AuthorisationRequestor = authorisationRequestor;
            UserAuthoriser = userAuthoriser;
            DatabaseRepository = databaseRepository;
            FeatureFlagRepository = featureFlagRepository;
        }

        /// <summary>
        /// Each copy flag is false unless given in the query string, so a bare call clones only the
        /// user's data and skips folder permissions, database permissions and favourites.
        /// </summary>
        [HttpPost, Route("{userID}/clone")]
        [DorlavexApiAntiForgery]
        [Description("Creates a new user based on an existing user's data and some additional options.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses("Clone failed.", SwaggerCommonResponsesAttribute.ResponseTypes.None, null, "Cloned user created successfully.", new[] { "user to clone" })]
        [SwaggerRequestExample(typeof(ApiUserClone), typeof(ApiUserCloneExample))]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExample))]
        public ApiUser CloneUser(
            GlobalIdentifier userID,
            ApiUserClone apiCloneOptions,
            [FromUri] bool copyFolderPermissions = false,
            [FromUri] bool copyDatabasePermissions = false,
            [FromUri] bool copyFavourites = false)
        {
            // The source user is resolved before the body is checked, so an unknown source user
            // fails ahead of a missing body.
            var userId = LookupUserId(userID);
            ThrowIfNullRequestBody(apiCloneOptions, nameof(ApiUser));

            var apiUserModel = new User();
            // The new User starts empty and takes whatever matching properties the clone options
            // carry, such as the new username.
            apiUserModel.CopyProperties(apiCloneOptions);

            // The source ID is wrapped by AdministrableUserId.FromAuthorised with the user
            // authoriser before cloning; the password-change flag comes from the body, while the
            // three copy flags come from the URL.
            AppContext.Master.Users.Clone(AdministrableUserId.FromAuthorised(UserAuthoriser, userId), apiUserModel, copyFolderPermissions, copyDatabasePermissions, copyFavourites, apiCloneOptions.ForcePasswordChange, true);
            // The clone is read back by the username taken from the request, so the response
            // reflects what the store saved rather than the submitted options.
            return ApiUser.FromContextModel(AppContext.Master.Users.WithoutAuth_GetByUserName(apiCloneOptions.Username));
        }

        /// <summary>
        /// Request type for user creation. The hiding ID has no setter and so reads 0 through this
        /// type, while code that takes the object as ApiUser, such as ToContextModel, reads the
        /// base ID.
        /// </summary>
        public class ApiCreateUser : ApiUser
        {
            public new int ID { get; }
        }

        [HttpPost, Route("")]
        [DorlavexApiAntiForgery]
        [Description("Creates a new user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User", null, null)]
        [SwaggerRequestExample(typeof(ApiUser), typeof(ApiUserExample))]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExample))]
        public ApiUser CreateUser(ApiCreateUser user)
        {
            // A missing body throws before anything is written; the created user is then read back
            // by the submitted username.
            ThrowIfNullRequestBody(user, nameof(ApiUser));
            AppContext.Master.Users.Create(ApiUser.ToContextModel(user), true);
            return ApiUser.FromContextModel(AppContext.Master.Users.WithoutAuth_GetByUserName(user.Username));
        }

        [HttpDelete, Route("{userID}")]
        [Description("Deletes a user and deletes or transfers ownership of entities associated with that user (e.g. dashboards).")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.BadRequest, "User", null, new[] { "user to delete" })]
        public void DeleteUser(GlobalIdentifier userID)
        {            
            // The ID is resolved once and the resolved value is used by both the delete and the
            // CRM transfer below.
            var userId = LookupUserId(userID);

            AppContext.Master.Users.Delete(userId);

            // The transfer runs only when the licence settings enable CRM, and it runs after the
            // user is deleted, taking the deleted ID from the value resolved above.
            if (LicenceSettings.IsCRMEnabled)
            {
                // The CRM context is created without initial authorisation and is disposed by the
                // using block even if the transfer throws.
                using (var crmContext = AppContext.GetCRMContextWithNoInitialAuth())
                {
                    // Ownership is passed to the ID of the user returned by GetDorlavexUser.
                    crmContext.TransferEntitiesFromDeletedUserToCurrentUserOrSuperUser(userId.Value, AppContext.Master.Users.GetDorlavexUser().ID);
                }
            }
        }

        /// <summary>
        /// Gets all users.
        /// </summary>
        /// <returns>A set of users.</returns>
        [HttpGet, Route("all")]
        [Description("Get all users.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExampleMultiple))]
        [SwaggerCommonResponses]
        public IEnumerable<ApiUser> GetAll()
        {
            // Each user is mapped with the Budgeting-and-Forecasting flags filled in, which costs
            // one profile-settings lookup per user.
            return AppContext.Master.Users.GetAll().Select(ConvertToApiModelIncludingBFAccessPopulation);
        }

        /// <summary>
        /// Gets all users that can be used by BF.
        /// </summary>
        /// <returns>A set of users.</returns>
        [HttpGet, Route("all/bf")]
        [Description("Get all users scoped for BF usage.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExampleMultiple))]
        [SwaggerCommonResponses]
        public IEnumerable<ApiUserForBf> GetAllUsersForBf()
        {
            // Draws from WithBfAuth_GetAll instead of GetAll and reshapes each populated ApiUser
            // through ApiUserForBfMapper.
            return AppContext.Master.Users.WithBfAuth_GetAll().Select(ConvertToBFApiModelIncludingBFAccessPopulation);
        }

        /// <summary>
        /// Returns the current signed in user.
        /// </summary>
        /// <returns>The current signed in user.</returns>
        [HttpGet, Route("me")]
        [Description("Get the currently signed in user.")]
        public ApiUser GetMe()
        {

            // No route ID is involved; the user comes from the requestor's own ID and is mapped
            // with Budgeting-and-Forecasting flags, unlike GetUserByID.
            return ConvertToApiModelIncludingBFAccessPopulation(AppContext.Master.Users.WithoutAuth_GetByID(AuthorisationRequestor.ID));
        }

        [HttpGet, Route("{userID}/folders")]
        [Description("View folders owned by a user.")]
        [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
        [SwaggerResponseRemoveDefaults]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(FolderExampleMultiple))]
        [SwaggerCommonResponses(parameters: new[] { "user" })]
        public IEnumerable<Folder> GetFolders(GlobalIdentifier userID)
        {
            var resolvedUserId = LookupUserId(userID);

            // The helper receives the authorisation check, a warning-log action and the feature
            // flag, and decides inside itself which of them runs and whether to throw; folders are
            // fetched only if it returns.
            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId), 
                () => Logger.Warn("api/users/id/folders endpoint accessed without required auth (STAR-380) Org: {organisation.id} Requesting user: {username} Requested user ID: {user.id}", AppContext.Organisation.ID, AppContext.Username, resolvedUserId), 
                FeatureFlagRepository.Feature_LegacyApiAuthN);

            return Folders.GetAllForUser(resolvedUserId);
        }

        /// <summary>
        /// Finds a user by their id.
        /// </summary>
        /// <param name="userID">The requested user's id.</param>
        /// <returns>The specified user.</returns>
        [HttpGet, Route("{userID}")]
        [Description("Find a user by their unique ID.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExample))]
        [SwaggerCommonResponses(parameters: new[] { "user" })]
        public ApiUser GetUserByID(GlobalIdentifier userID)
        {
            // The resolved ID is used for both the authorisation check and the fetch, so they
            // always refer to the same user.
            var resolvedUserId = LookupUserId(userID);
            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                () => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId), 
                () => Logger.Warn("api/users/id endpoint accessed without required auth (STAR-380/STAR-486) Org: {organisation.id} Requesting user: {username} Requested user ID: {user.id}", AppContext.Organisation.ID, AppContext.Username, resolvedUserId), 
                FeatureFlagRepository.Feature_LegacyApiAuthN);

            // Mapped with FromContextModel only, so the Budgeting-and-Forecasting permissions are
            // not populated here.
            return ApiUser.FromContextModel(AppContext.Master.Users.WithoutAuth_GetByID(resolvedUserId.Value));
        }

        [HttpGet, Route("database/{databaseId}")]
        [Description("Find all the users for the given database ID if the requesting user has permission")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExampleMultiple))]
        [SwaggerCommonResponses("Returned when the requested database ID is invalid")]
        [SwaggerResponse(HttpStatusCode.Forbidden, "Returned when the requesting user does not have permission to access the requested database ID", typeof(HttpExceptionResponse))]
        public IEnumerable<ApiUser> GetUsersForDatabase(Identifier<DatabaseId, DatabaseGuid> databaseId)
        {
            // Accepts either identifier form and reduces it to the ordinal ID used by every check
            // below.
            DatabaseId dbId = LookupDatabaseOrdinalId(databaseId);

            // The checks run from cheapest to costliest: an ID of 0 or a negative value is
            // rejected as a bad request before any repository lookup.
            if (dbId.Value < 1)
            {
                throw new BadRequestException($"Invalid database ID: {dbId}");
            }

            // An ID that passes the range check but matches no database yields not-found, not
            // forbidden.
            if (!DatabaseRepository.DoesDatabaseExistByID(dbId.Value))
            {
                throw new NotFoundException(typeof(Dorlavex.Master.Models.Database), $"Database with ID {dbId} does not exist");
            }

            // Access is tested against the signed-in user's accessible databases; for example, if
            // the caller can reach databases 2 and 5, a request for 7 is refused even though 7
            // exists.
            if (AppContext.Master.Users.GetUserAccessibleDatabases(AppContext.Master.User.ID).FirstOrDefault(db => db.Database.ID == dbId.Value) == null)
            {
                // Looking for a specific database but didn't find it in our user's database access
                throw new NotAuthorisedException($"User is not authorised to access the database with the ID {dbId}");
            }

            // Only reached after all three checks pass; each returned user is populated with
            // Budgeting-and-Forecasting flags.
            return AppContext.Master.Users.GetAllForDatabase(dbId).Select(ConvertToApiModelIncludingBFAccessPopulation);
        }

        [AcceptVerbs("PATCH")]
        [Route("{userID}")]
        [Description("Partial update a user's details.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User", null, new[] { "user to partial update" })]
        [SwaggerRequestExample(typeof(ApiUser), typeof(ApiUserExample))]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExample))]
        public ApiUser PatchUser(int userID, Delta<ApiUser> user)
        {
            // The route ID is taken as a plain int with no identifier lookup, and the current
            // record is loaded and mapped before the body is checked.
            var existingUser = ApiUser.FromContextModel(AppContext.Master.Users.GetByID(userID));
            ThrowIfNullRequestBody(user, nameof(ApiUser));
            // Delta copies only the properties present in the request onto the loaded user, so
            // omitted fields keep their stored values.
            user.Patch(existingUser);
            AppContext.Master.Users.Update(existingUser, true);

            // The result is read back by the username after patching, which may itself be one of
            // the patched fields.
            return ApiUser.FromContextModel(AppContext.Master.Users.WithoutAuth_GetByUserName(existingUser.Username));
        }

        [HttpPut, Route("{userID}/licence")]
        [Description("Update a user's Dorlavex licence.")]
        [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User licence", null, new[] { "user" })]
        [SwaggerRequestExample(typeof(ApiUserLicence), typeof(ApiUserLicenceExample))]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExample))]
        public ApiUser PutLicence(GlobalIdentifier userID, ApiUserLicence userLicence)
        {
            var updateUserID = LookupUserId(userID);

            // The self-change ban applies only when a Dorlavex licence value is supplied; a user
            // may still change their own CRM or Rebates licence. The null-conditional lets a
            // missing body pass this check and reach the null-body check below.
            if (userLicence?.Dorlavex != null && AppContext.Master.User.ID == updateUserID)
            {
                throw new NotAuthorisedException(Dorlavex.MultiLingual.LanguageResources.Language.UserCannotChangeTheirOwnLicence);
            }

            ThrowIfNullRequestBody(userLicence, nameof(ApiUserLicence));

            // All three licence values go to the store together, including any that are null.
            AppContext.Master.Users.SetUserLicence(updateUserID, userLicence.Dorlavex, userLicence.CRM, userLicence.Rebates);
            // Read back by ordinal ID with the authorised GetByID, unlike most actions here which
            // re-read by username.
            return ApiUser.FromContextModel(AppContext.Master.Users.GetByID(updateUserID.Value));
        }

        [HttpGet, Route("")]
        [Description("Search for users by email, username or name.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExampleMultiple))]
        [SwaggerCommonResponses]
        public IEnumerable<ApiUser> Search([FromUri] SearchUsersParameters searchParameters, [FromUri] BasicPageRequest paginationParameters)
        {
            // Missing query-string objects are replaced by default parameter and page objects, so
            // a bare request searches with defaults; results are mapped without
            // Budgeting-and-Forecasting flags.
            return AppContext.Master.Users.Search(searchParameters ?? new SearchUsersParameters(), paginationParameters ?? new BasicPageRequest()).Select(ApiUser.FromContextModel);
        }

        [HttpPut, Route("{userID}/password")]
        [Description("Update a user's password.")]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User password", null, new[] { "user" })]
        [SwaggerRequestExample(typeof(ApiUserPassword), typeof(ApiUserPasswordExample))]
        public void SetPassword(GlobalIdentifier userID, ApiUserPassword userPassword)
        {
            var resolvedUserId = LookupUserId(userID);
            // There is no null-body check here; a missing body passes a null password straight to
            // the store.
            AppContext.Master.Users.SetPassword(resolvedUserId, userPassword?.Password);
        }

        [HttpPost, Route("{userID}/password/expire")]
        [DorlavexApiAntiForgery]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public void ExpirePassword(GlobalIdentifier userID)
        {
            var resolvedUserId = LookupUserId(userID);
            // Only the resolved ID is needed; the request has no body.
            AppContext.Master.Users.ExpirePassword(resolvedUserId);
        }

        /// <summary>
        /// Updates an existing user
        /// </summary>
        /// <param name="userID">The id of the user to update</param>
        /// <param name="user">The user</param>
        /// <returns>The updated user.</returns>
        [HttpPut, Route("{userID}")]
        [Description("Update a user's details.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User", null, new[] { "user to update" })]
        [SwaggerRequestExample(typeof(ApiUser), typeof(ApiUserExample))]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserExample))]
        public ApiUser UpdateUser(GlobalIdentifier userID, ApiUser user)
        {
            GlobalIdentifier updateUserID = userID;
            ThrowIfNullRequestBody(user, nameof(ApiUser));
            // The route identifier overrides any ID in the body, so the body cannot redirect the
            // update to another user.
            user.ID = LookupUserId(updateUserID).Value;
            AppContext.Master.Users.Update(user, true);
            // The updated record is re-read by the username in the body, which the update may have
            // changed.
            return ApiUser.FromContextModel(AppContext.Master.Users.WithoutAuth_GetByUserName(user.Username));
        }

        [HttpPost, Route("{userID}/databases")]
        [DorlavexApiAntiForgery]
        [Description("Grant database access for user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User database", "Successfully granted user access to database.", new[] { "user", "database" })]
        public ApiUserDatabase UserDatabase_Create(GlobalIdentifier userID, ApiUserDatabase userDatabase)
        {
            // The body is converted before the user is resolved, and the route user then overrides
            // whatever UserID the body carried.
            var userDatabaseModel = userDatabase.ToContextModel();
            var resolvedUserId = LookupUserId(userID);
            userDatabaseModel.UserID = resolvedUserId.Value;
            AppContext.Master.UserDatabase.Create(userDatabaseModel);
            // The returned record is looked up using the database ID from the body and the
            // resolved user ID, so it reflects what was stored.
            return ApiUserDatabase.FromContextModel(AppContext.Master.UserDatabase.GetByDatabaseIDAndUserID(DatabaseId.From(userDatabaseModel.DatabaseID), resolvedUserId));
        }

        [HttpDelete, Route("{userID}/databases/{databaseID}")]
        [Description("Delete access to a database for a user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(null, SwaggerCommonResponsesAttribute.ResponseTypes.None, "User database permission", null, new[] { "user", "user database permission" })]
        public void UserDatabase_DeleteByDatabaseID(GlobalIdentifier userID, int databaseID)
        {
            var resolvedUserId = LookupUserId(userID);
            // The database ID is bound as a plain int and passed as given, so only the ordinal
            // form works on this route, unlike the GET and PUT routes which accept either
            // identifier form.
            AppContext.Master.UserDatabase.Delete(databaseID, resolvedUserId);
        }

        [HttpGet, Route("{userID}/databases")]
        [Description("Fetch all databases for a user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(parameters: new[] { "user" })]
        public IEnumerable<ApiUserDatabase> UserDatabase_GetAllForUser(GlobalIdentifier userID)
        {
            var resolvedUserId = LookupUserId(userID);
            // Returns every user-database record the store finds for the resolved user, each
            // mapped to the API shape.
            return AppContext.Master.UserDatabase.FindByUserID(resolvedUserId).Select(ApiUserDatabase.FromContextModel);
        }

        [HttpGet, Route("{userID}/databases/{databaseID}")]
        [Description("Fetch database for a user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(parameters: new[] { "user", "database" })]
        public ApiUserDatabase UserDatabase_GetByUserIDAndDatabaseID(GlobalIdentifier userID, Identifier<DatabaseId, DatabaseGuid> databaseID)
        {
            // The database identifier is resolved before the user, so an unknown database fails
            // first.
            DatabaseId ordId = LookupDatabaseOrdinalId(databaseID);
            var resolvedUserId = LookupUserId(userID);
            return ApiUserDatabase.FromContextModel(AppContext.Master.UserDatabase.GetByDatabaseIDAndUserID(ordId, resolvedUserId));
        }

        [HttpPut, Route("{userID}/databases/{databaseID}")]
        [Description("Update database access for user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(parameters: new[] { "user", "database", "user database permission" })]
        [SwaggerRequestExample(typeof(ApiUserDatabase), typeof(ApiUserDatabaseExample))]
        [SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiUserDatabaseExample))]
        public ApiUserDatabase UserDatabase_Update(GlobalIdentifier userID, Identifier<DatabaseId, DatabaseGuid> databaseID, ApiUserDatabase userDatabase)
        {
            ThrowIfNullRequestBody(userDatabase, nameof(ApiUserDatabase));
            var resolvedUserId = LookupUserId(userID);
            DatabaseId ordId = LookupDatabaseOrdinalId(databaseID);
            // Both IDs from the route overwrite those in the body, so the update always targets
            // the addressed user and database.
            userDatabase.UserID = resolvedUserId.Value;
            userDatabase.DatabaseID = ordId.Value;
            AppContext.Master.UserDatabase.Update(userDatabase);
            // Reads back with FindByDatabaseIDAndUserID, whereas the create action uses
            // GetByDatabaseIDAndUserID.
            return ApiUserDatabase.FromContextModel(AppContext.Master.UserDatabase.FindByDatabaseIDAndUserID(ordId, resolvedUserId));
        }

        /// <summary>
        /// Get all database metadata for user
        /// </summary>
        /// <param name="userId">user ID</param>
        /// <param name="type">database type name</param>
        /// <returns>list of database metadata</returns>
        [HttpGet, Route("{userId}/database-metadata")]
        [Description("Fetch all accessible database metadata for a user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(parameters: new[] { "user"})]
        public IEnumerable<ApiUserDatabaseMetadata> UserDatabaseMetadata_GetAllForUser(GlobalIdentifier userId, [FromUri] ApiUserDatabaseType? type = null)
        {
            // The query carries the raw int user ID and the optional type filter as given,
            // including null when the query string omits it.
            var query = new ListUserDatabaseMetadataQuery {
                UserId = LookupUserId(userId).Value,
                Type = type
            };

            // A new handler is built per request from the shared metadata cache, the user-database
            // store, the database repository and the statements service.
            var handler = new ListUserDatabaseMetadata(AppContext.Cache.DatabaseMetadataCache, AppContext.Master.UserDatabase, DatabaseRepository, AppContext.StatementsService);
            return handler.Handle(query);
        }
        

        /// <summary>
        /// Get metadata for user and database
        /// </summary>
        /// <param name="userId">user ID</param>
        /// <param name="databaseId">database ID</param>
        /// <returns>database metadata</returns>
        [HttpGet, Route("{userId}/databases/{databaseId}/database-metadata")]
        [Description("Fetch the database metadata for a given database ID and user.")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(parameters: new[] { "user", "database" })]
        public ApiUserDatabaseMetadata UserDatabaseMetadata_GetForUser(GlobalIdentifier userId, Identifier<DatabaseId, DatabaseGuid> databaseId)
        {
            // Unlike the list query, this one takes the typed user and database IDs, both resolved
            // before the handler is built.
            var query = new FetchUserDatabaseMetadataQuery
            {
                UserId = LookupUserId(userId),
                DatabaseId = LookupDatabaseOrdinalId(databaseId)
            };

            // Built from the same four dependencies as the list handler.
            var handler = new FetchUserDatabaseMetadata(AppContext.Cache.DatabaseMetadataCache, AppContext.Master.UserDatabase, DatabaseRepository, AppContext.StatementsService);
            return handler.Handle(query);
        }

        [HttpGet, Route("{userId}/database-metadata/{databaseId}/periodType/{periodTypeId}/moments")]
        [Description("Fetch all the moments in a database for the given user and period type")]
        [SwaggerResponseRemoveDefaults]
        [SwaggerCommonResponses(parameters: new []{"user", "database"})]
        public IEnumerable<Moment> UserDatabaseMetadata_GetMomentsForUser(GlobalIdentifier userId, Identifier<DatabaseId, DatabaseGuid> databaseId, int periodTypeId)
        {
            // The period type ID goes into PeriodId unchanged, with no lookup or range check at
            // this point.
            var query = new ListUserDatabaseMomentMetadataQuery
            {
                UserId = LookupUserId(userId),
                DatabaseId = LookupDatabaseOrdinalId(databaseId),
                PeriodId = periodTypeId
            };

            // This handler is given no statements service, unlike the two metadata handlers above.
            var handler = new ListUserDatabaseMomentMetadata(AppContext.Cache.DatabaseMetadataCache, AppContext.Master.UserDatabase, DatabaseRepository);
            return handler.Handle(query);
        }

        /// <summary>
        /// Internal and static so other code in the assembly can share the same missing-body
        /// failure: it throws NotValidException carrying the given type name and the
        /// MISSING_REQUEST_BODY code.
        /// </summary>
        internal static void ThrowIfNullRequestBody(object requestBody, string type)
        {
            if (requestBody == null)
            {
                throw new NotValidException(type, null, "MISSING_REQUEST_BODY");
            }
        }

        /// <summary>
        /// Maps the user, then derives two flags from the user's profile settings, fetched with the
        /// second argument set to true.
        /// </summary>
        private ApiUser ConvertToApiModelIncludingBFAccessPopulation(User user)
        {
            var apiUser = ApiUser.FromContextModel(user);
            
            var profileSettings = ProfileSettings.GetAllForUser(user, true);
            
            // A flag is true only when some setting has the exact key and a true value; for
            // example, settings {BudgetingAndForecasting: true,
            // BudgetingAndForecasting_ManageBudgetsAndForecasts: false} give HasAccess true and
            // CanManageBudgetsAndForecasts false, and a missing key gives false.
            apiUser.BudgetingAndForecasting = new ApiUserBudgetingAndForecastingPermissions
            {
                HasAccess = profileSettings.Any(ps => ps.Key == "BudgetingAndForecasting" && ps.Value),
                CanManageBudgetsAndForecasts = profileSettings.Any(ps => ps.Key == "BudgetingAndForecasting_ManageBudgetsAndForecasts" && ps.Value)
            };

            return apiUser;
        }

        private ApiUserForBf ConvertToBFApiModelIncludingBFAccessPopulation(User user)
        {
            // Applies the same flag population first, so the BF model carries the same permission
            // values as the plain API model.
            return ApiUserForBfMapper.FromApiUser(ConvertToApiModelIncludingBFAccessPopulation(user));
        }

        /// <summary>
        /// One static logger for the class, used by the warning actions passed to the authorisation
        /// helper.
        /// </summary>
        private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    }
}
