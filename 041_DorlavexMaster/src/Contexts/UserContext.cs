/*
 * Manages user accounts in the master database: creating, cloning, updating and deleting users,
 * and setting their licences, passwords, profiles and profile pictures, along with the invite flow
 * for external users. Most changing operations follow the same path. They check authorisation
 * through the user authoriser or the master's authorisation requestor, trim and validate the
 * model, copy it onto an EFUser with the language setting kept as a child setting row, call
 * SaveChanges and then write a MasterLogger entry. External users are created locked, and their
 * invite token and expiry are stored as per-user settings. GetInvitedExternalUser checks that
 * token, and ActivateExternalUser sets the password, unlocks the account and deletes both
 * settings. Methods prefixed WithoutAuth_ skip the caller permission check that their plain twins
 * perform.
 */
using Dorlavex.Branding;
using Dorlavex.Database;
using Dorlavex.FS;
using Dorlavex.FluentSql;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Contexts.Users.ExternalUser;
using Dorlavex.Master.Contexts.Users.PartnerUser;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Events;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Loggers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Models.Permissions;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.SharedModels;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.EF.Context.Helpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging;
using Shared.PasswordGenerator;
using Shared.Security;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Connections;
using Shared.App.Session;
using Shared.Models;
using Vogen;
using Profile = Dorlavex.Master.Entities.Profile;
using TranslationKey = Dorlavex.Constants.Messages;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using Shared.Images;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Entity context for User models backed by EFUser rows. It relies on the MasterEntityContext
    /// base for entity lookup by ID, paged querying and model/entity conversion, and layers
    /// user-specific authorisation, validation and side effects on top.
    /// </summary>
    public class UserContext : MasterEntityContext<User, EFUser>, IUserContext
    {
        /// <summary>
        /// Deferred lookup of the super user entity by the username "dorlavex". It runs at most
        /// once per context instance, and only when Delete or GetDorlavexUser first reads
        /// SuperUserEntity.
        /// </summary>
        private readonly Lazy<EFUser> _lazySuperUserEntity;

        /// <summary>
        /// Name of the per-user setting that stores an external user's invite token.
        /// GetInvitedExternalUser finds the user through this setting's value.
        /// </summary>
        private const string INVITE_TOKEN_SETTING = "InviteToken";
        /// <summary>
        /// Name of the per-user setting that stores when the invite token stops being valid,
        /// written in INVITE_TOKEN_EXPIRY_FORMAT.
        /// </summary>
        private const string INVITE_TOKEN_EXPIRY_SETTING = "InviteTokenExpiry";
        /// <summary>
        /// Fixed-width year-month-day-hour-minute-second pattern with no separators. The value is
        /// written and parsed with this same pattern, so the round trip is exact to the second.
        /// </summary>
        private const string INVITE_TOKEN_EXPIRY_FORMAT = "yyyyMMddHHmmss";
        /// <summary>
        /// Name of the global setting that holds how many days an invite stays valid. It is parsed
        /// with int.Parse, so a non-numeric stored value throws a FormatException when an external
        /// user is created.
        /// </summary>
        private const string INVITE_TOKEN_EXPIRY_DAYS_SETTING = "ExternalUserInviteExpiryDays";
        /// <summary>
        /// Fallback used when the global expiry setting is absent, so an invite lasts 7 days by
        /// default.
        /// </summary>
        private const string INVITE_TOKEN_EXPIRY_DAYS_DEFAULT = "7";

        /// <summary>
        /// Only stores collaborators and sets up the lazy super user lookup; no database work
        /// happens here.
        /// </summary>
        internal UserContext(MasterContext master, IMasterEntities masterEntities, IAuthorisationRequestor authorisationUser,
            IUnauthenticatedUserContext unauthenticatedUserContext,
            IUserAuthoriser userAuthoriser,
            IInternalSettingContext settingContext,
            ISystemSettingRepository systemSettingRepository,
            IInternalSessionContext sessionContext,
            IUserSettingRepository userSettingRepository,
            IInternalLogAuditContext auditLogger,
            ILicenceRequestValidator licenceRequestValidator,
            IInternalDefinedPeriodContext definedPeriodContext,
            IDatabaseRepository databaseRepository,
            IInternalSolutionContext solutionContext,
            IMasterDbContextTransactionManager masterDbContextTransactionManager,
            IOrganisationProvider organisationProvider,
            IInternalFavouriteContext favourites,
            IInternalFolderContext folders,
            IScheduleHelper scheduleHelper,
            IEFUserToAuthorisationRequestorMapper efUserToAuthorisationRequestorMapper,
            IGlobalIdentifierLookup globalIdentifierLookup,
            Shared.GuidProvider.IGuidProvider guidProvider,
            IUserLoginAttemptContext userLoginAttemptContext,
            IQueryable<EFUser> userQueryable)
            : base(master, masterEntities, authorisationUser)
        {
            // Tells the CopyProperties calls in the MapModelToEntity overloads that the model's
            // Group property lands in the entity's GroupName column. The keys are matched
            // case-insensitively.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { nameof(User.Group), nameof(EFUser.GroupName) }
            };
            UnauthenticatedUserContext = unauthenticatedUserContext;
            UserAuthoriser = userAuthoriser;
            SettingContext = settingContext;
            SessionContext = sessionContext;
            SystemSettingRepository = systemSettingRepository;
            UserSettingRepository = userSettingRepository;
            // The lambda reads UnauthenticatedUserContext only when the Lazy is first evaluated,
            // which is after the assignment above, so the ordering within the constructor is safe.
            _lazySuperUserEntity = new Lazy<EFUser>(() => UnauthenticatedUserContext.GetUserByUsername("dorlavex"));
            AuditLogger = auditLogger;
            LicenceRequestValidator = licenceRequestValidator;
            DefinedPeriodContext = definedPeriodContext;
            DatabaseRepository = databaseRepository;
            MasterEntities = masterEntities;
            SolutionContext = solutionContext;
            MasterDbContextTransactionManager = masterDbContextTransactionManager;
            OrganisationProvider = organisationProvider;
            Favourites = favourites;
            ScheduleHelper = scheduleHelper;
            Folders = folders;
            EFUserToAuthorisationRequestorMapper = efUserToAuthorisationRequestorMapper;
            GlobalIdentifierLookup = globalIdentifierLookup;
            GuidProvider = guidProvider;
            UserLoginAttemptContext = userLoginAttemptContext;
            UserQueryable = userQueryable;
        }

        private ISystemSettingRepository SystemSettingRepository { get; }
        private IInternalLogAuditContext AuditLogger { get; }
        private IInternalSessionContext SessionContext { get; }
        private IInternalSettingContext SettingContext { get; }
        private ILicenceRequestValidator LicenceRequestValidator { get; }
        private IInternalDefinedPeriodContext DefinedPeriodContext { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IMasterEntities MasterEntities { get; }
        private IInternalSolutionContext SolutionContext { get; }
        /// <summary>
        /// Builds a fresh set on every access, using the default case-sensitive comparer. For
        /// example, "Viewer" is accepted but "viewer" is rejected by both SetUserLicence and
        /// Validate.
        /// </summary>
        private ISet<string> ValidLicenses => new HashSet<string>()
        {
            "Full",
            "None",
            "Viewer",
            "Partner",
            "External"
        };
        private IUnauthenticatedUserContext UnauthenticatedUserContext { get; }
        private IUserAuthoriser UserAuthoriser { get; }

        private IUserSettingRepository UserSettingRepository { get; }
        private IMasterDbContextTransactionManager MasterDbContextTransactionManager { get; }
        private IOrganisationProvider OrganisationProvider { get; }
        private IInternalFavouriteContext Favourites { get; }
        private IScheduleHelper ScheduleHelper { get; }
        private IInternalFolderContext Folders { get; }
        private IEFUserToAuthorisationRequestorMapper EFUserToAuthorisationRequestorMapper { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        private Shared.GuidProvider.IGuidProvider GuidProvider { get; }
        private IUserLoginAttemptContext UserLoginAttemptContext { get; }
        /// <summary>
        /// Query source used by ExpirePassword(UserId) to find the entity with SingleOrThrow,
        /// separate from the MasterEntities.EFUsers set used elsewhere.
        /// </summary>
        public IQueryable<EFUser> UserQueryable { get; }
        /// <summary>
        /// Reading this property triggers the one-time username lookup held in
        /// _lazySuperUserEntity.
        /// </summary>
        private EFUser SuperUserEntity => _lazySuperUserEntity.Value;

        /// <summary>
        /// Adds a UserFolder row linking the two entities and saves straight away. It does not look
        /// for an existing link for the same user and folder first.
        /// </summary>
        public void AddFolderAccess(int userID, int folderID)
        {
            var user = GetEntityByID(userID);
            var folder = Folders.GetEntityByID(folderID);
            MasterEntities.UserFolders.Add(new Entities.UserFolder
            {
                User = user,
                Folder = folder
            });
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Creates a new user from another user. Throws an exception when the current user cannot assign the profile of the user to clone from.
        /// </summary>
        public User Clone(AdministrableUserId userToCloneID, User cloneOptions, bool copyFolderPermissions, bool copyDatabasePermissions, bool copyFavourites, bool forcePasswordChange, bool checkAuth = true)
        {
            // With checkAuth true, both this lookup and the profile check below apply the current
            // user's permissions. With checkAuth false, both are skipped.
            var user = Master.Users.GetByID(userToCloneID.Value, checkAuth);

            // The profile assignment check only matters when the source user has a profile set. A
            // user without one can be cloned on the lookup check alone.
            if (user.ProfileID.HasValue)
            {
                if (checkAuth)
                {
                    if (!UserAuthoriser.CurrentUserCanAssignProfile(user.ProfileID.Value))
                        throw new NotAuthorisedException(LanguageResources.Language.InsufficientPrivileges_CloneUser);
                }
            }

            // Refuses the clone before anything is built when the source has the External licence
            // or the external profile.
            if (HasExternalUserLicence((user)) || HasExternalUserProfile(user))
                throw new BadRequestException("Cloning is not allowed for external users.");

            // Starts from a copy of the source and replaces the identity, login and audit fields
            // with values from cloneOptions or with reset values.
            var clonedUser = CreateClonedUserModel(user, cloneOptions);

            // Throws NotValidException listing every uniqueness, profile and licence problem at
            // once, before any row is written.
            Validate(clonedUser);
            // CloneUser writes the new ID back into clonedUser, so the model returned below
            // carries the database ID.
            CloneUser(clonedUser, userToCloneID, copyFolderPermissions, copyDatabasePermissions, copyFavourites, forcePasswordChange);

            return clonedUser;
        }

        /// <summary>
        /// External users are rejected here. They can only be created through CreateExternalUser,
        /// which calls CreateUser directly.
        /// </summary>
        public void Create(User model, bool checkAuth = true)
        {
            if (HasExternalUserLicence((model)) || HasExternalUserProfile(model))
                throw new NotAuthorisedException("Unauthorised attempt to create external user");

            // Licence validation is always on for this entry point; checkAuth only controls the
            // administer and profile-assignment checks inside CreateUser.
            CreateUser(model, true, checkAuth);
        }

        /// <summary>
        /// Only a superuser may call this. It generates the username and a random password, creates
        /// the user and then sets the password.
        /// </summary>
        public NewPartnerUserInformation CreatePartnerUser(User partnerUser)
        {
            Master.AuthoriseSuperuser();

            var password = PasswordGenerator.Build().Generate();

            // Overwrites whatever username the caller supplied with one generated from the
            // organisation's subdomain.
            partnerUser.Username = GeneratePartnerUsername.Generate(OrganisationProvider.Organisation.Subdomain_, this);

            // Create performs its own authorisation and validation, and saves the row so that
            // partnerUser.ID is filled in.
            Create(partnerUser);

            // Runs after the user row already exists. If the generated password fails the system
            // password policy in SetPassword, the NotValidException surfaces after the user has
            // been saved.
            SetPassword(UserId.From(partnerUser.ID), password);

            return new NewPartnerUserInformation() {ID = partnerUser.ID, Password = password};
        }

        public NewExternalUserInformation CreateExternalUser(string emailAddress)
        {
            var email = emailAddress.ToLower().Trim();
            // Built locked and non-administrator with the external profile, so the account cannot
            // be used until ActivateExternalUser unlocks it.
            var partnerUser = new User()
            {
                Email = email,
                Name = email,
                Username = email,
                DorlavexLicence = "External",
                ProfileID = Master.Profiles.GetExternalProfile().ID,
                IsLocked = true,
                IsAdministrator = false
            };

            // Because the licence is External, CreateUser requires the ExternalLinks permission
            // and skips the administer-users check.
            CreateUser(partnerUser);

            // Reads the new ID back by the normalised username, which is also the value Validate
            // required to be unique.
            var userID = WithoutAuth_GetByUserName(email).ID;
            // A random GUID in its default hyphenated string form. This is the value the invitee
            // later presents to GetInvitedExternalUser and ActivateExternalUser.
            var inviteToken = Guid.NewGuid().ToString();

            SettingContext.WithoutAuth_Create(new Setting()
            {
                Name = INVITE_TOKEN_SETTING,
                UserID = userID,
                Value = inviteToken
            });

            // Takes the global day count or "7" and adds it to the current UTC time. For example,
            // with the default the expiry is stored as the moment exactly seven days from now,
            // written in INVITE_TOKEN_EXPIRY_FORMAT.
            var inviteExpiryDays = int.Parse(SettingContext.WithoutAuth_GetGlobalValue(INVITE_TOKEN_EXPIRY_DAYS_SETTING) ?? INVITE_TOKEN_EXPIRY_DAYS_DEFAULT);
            SettingContext.WithoutAuth_Create(new Setting()
            {
                Name = INVITE_TOKEN_EXPIRY_SETTING,
                UserID = userID,
                Value = DateTime.UtcNow.AddDays(inviteExpiryDays).ToString(INVITE_TOKEN_EXPIRY_FORMAT)
            });

            // Persists the two invite settings; the user row itself was already saved inside
            // CreateUser.
            MasterEntities.SaveChanges();

            return new NewExternalUserInformation()
            {
                ID = userID,
                InviteToken = inviteToken
            };
        }

        /// <summary>
        /// Resolves an invite token to its user, throwing NotAuthorisedException when the token is
        /// unknown, has no user, has no expiry setting or has expired.
        /// </summary>
        public User GetInvitedExternalUser(string inviteToken)
        {
            // Looks up the token setting by name and value, so the token alone identifies the
            // user.
            var setting = SettingContext.WithoutAuth_GetByNameAndUniqueValue(INVITE_TOKEN_SETTING, inviteToken);

            if (setting == null || !setting.UserID.HasValue)
                throw new NotAuthorisedException("Invalid invite token");

            var userID = setting.UserID.Value;

            // SingleOrDefault throws if the user has more than one expiry setting.
            // CreateExternalUser writes exactly one per user.
            var expirySetting = SettingContext.WithoutAuth_GetAllForUser(userID)
                                              .SingleOrDefault(s => s.Name == INVITE_TOKEN_EXPIRY_SETTING);

            if (expirySetting == null)
                throw new NotAuthorisedException("Cannot determine invite token expiry date");

            // Parses with the current culture as the format provider and compares against UTC now.
            // The token is rejected only once the stored moment is strictly earlier than now.
            if (DateTime.ParseExact(expirySetting.Value, INVITE_TOKEN_EXPIRY_FORMAT, null) < DateTime.UtcNow)
                throw new NotAuthorisedException("Invite token has expired");

            // Skips the Administration_AllUsers check; possession of a valid, unexpired token is
            // the only gate on this path.
            return GetByID(userID, false);
        }

        public void ActivateExternalUser(string inviteToken, string password)
        {
            var user = GetInvitedExternalUser(inviteToken);
            // GetInvitedExternalUser throws rather than returning null for bad tokens, so this
            // branch covers only a null result from the user lookup itself.
            if (user == null)
                throw new NotAuthorisedException();

            // The token alone is not enough: the user must still carry the External licence.
            if (user.DorlavexLicence != "External")
                throw new NotAuthorisedException("Not an external user");

            // A stored password or any recorded login means the invite was already used, so the
            // same token cannot activate the account twice.
            if (user.Password != null || user.LastLogin.HasValue)
                throw new NotAuthorisedException("User already activated");

            // The public SetPassword enforces the blank check and the password policy, and calls
            // AuthoriseCanAdministerUserOrIsCurrentUser for this user before hashing.
            SetPassword(UserId.From(user.ID), password);
            // Clears the IsLocked flag that CreateExternalUser set, and saves.
            UnlockUserByID(UserId.From(user.ID));

            // Single throws if the token setting for this user is absent or duplicated. Deleting
            // it, along with the expiry below, makes the token unusable afterwards.
            var inviteSetting = SettingContext.WithoutAuth_GetAllForUser(user.ID)
                .Single(s => s.Name == INVITE_TOKEN_SETTING && s.Value == inviteToken);
            SettingContext.WithoutAuth_Delete(inviteSetting.ID);

            var inviteExpirySetting = SettingContext.WithoutAuth_GetAllForUser(user.ID)
                .Single(s => s.Name == INVITE_TOKEN_EXPIRY_SETTING);
            SettingContext.WithoutAuth_Delete(inviteExpirySetting.ID);

            // Persists the deletion of both invite settings.
            MasterEntities.SaveChanges();
        }

        public void Delete(UserId id)
        {
            var entity = GetEntityByID(id.Value);

            // Neither the super user nor the caller's own account can be deleted, whatever
            // permissions the caller holds.
            if (entity.IsSuperUser() || entity.ID == Master.User.ID)
                throw new NotAuthorisedException();

            // Should check if the administrable user is actually administrable - it is a value that can be cheated
            UserAuthoriser.AuthoriseCanAdministerUser(UserId.From(entity.ID));

            // Personal records are removed first. The shared associations are then handed to the
            // calling user and the super user before the row itself is removed.
            entity.DeletePersonalRelatedEntities(
                SessionContext,
                SettingContext,
                Favourites,
                Master.InternalDashboards,
                Master.Subscribes,
                Master.Profiles,
                Master.Sources
            );

            // Passes the current user's entity and the lazily loaded super user entity as the
            // targets for reassignment, together with the contexts that own those associations.
            entity.TransferAssociations(
                Master.UserEntity,
                SuperUserEntity,
                Master.InternalDashboards,
                Master.Databases,
                SolutionContext,
                Master.InternalPresentations
            );

            // The model is built before Remove, so the MasterLogger call after SaveChanges still
            // has the user's data and profile ID.
            var deletedUser = CreateModelFromEntity(entity);

            AuditLogger.LogUserDeleted(entity);

            // Removal and all earlier changes on MasterEntities are committed by this single
            // SaveChanges.
            MasterEntities.EFUsers.Remove(entity);
            MasterEntities.SaveChanges();

            MasterLogger.LogUsers(deletedUser, OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(deletedUser?.ProfileID)?.Name, true);
        }

        /// <summary>
        /// Delegates to the unauthenticated context; no caller permission is checked.
        /// </summary>
        public bool DoesUserExistById(int id)
        {
            return UnauthenticatedUserContext.DoesUserExistById(id);
        }

        /// <summary>
        /// Uses the null-returning FindUserByUsername, so an unknown username gives false rather
        /// than an exception.
        /// </summary>
        public bool DoesUserExistByUsername(string username)
        {
            return UnauthenticatedUserContext.FindUserByUsername(username) != null;
        }

        public bool DoesUserExistByEmail(string email, params int[] excludeIds)
        {
            return WithoutAuth_GetAll().Any(u => !excludeIds.Contains(u.ID) && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Delegates to IsDorlavexSuperUser.Check on the model.
        /// </summary>
        public bool IsDorlavexSuperUser(User user) =>Models.Users.IsDorlavexSuperUser.Check(user);

        /// <summary>
        /// Returns null for an unknown username instead of throwing, unlike
        /// WithoutAuth_GetByUserName.
        /// </summary>
        public User FindUserByUsername(string username)
        {
            var entity = UnauthenticatedUserContext.FindUserByUsername(username);
            if (entity == null)
                return null;

            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Caller must be able to administer users or share with users. External-licence users are
        /// left out.
        /// </summary>
        public IEnumerable<User> GetAll()
        {
            return GetAll(checkAuth: true, includeExternal: false);
        }

        /// <summary>
        /// Either an administration permission or ShareWithUsers is enough. checkBfAuth adds a
        /// separate BudgetingAndForecasting requirement on top.
        /// </summary>
        public PageResponse<User> GetAll(PageRequest request, bool checkAuth = true, bool includeExternal = false, bool checkBfAuth = false)
        {
            if (checkAuth && !IsAuthorisedToAdministerUsers() && !IsAuthorisedToShare())
                throw new NotAuthorisedException();

            if (checkBfAuth && !IsAuthorisedForBf())
                throw new NotAuthorisedException();

            // Sorting, skip and take go to the base Query together with the total. The external
            // filter below is applied to the query Query returns, after the total was produced.
            IQueryable<EFUser> entities = Query(out var total, null, request.SortColumn, request.SortDescending, request.Skip, request.Take);

            if (!includeExternal)
            {
                // Compares the licence string exactly, so only users whose DorlavexLicence is
                // "External" are dropped.
                entities = entities.Where(user => user.DorlavexLicence != "External");
            }

            return new PageResponse<User>(
                CreateModelsFromEntities(entities),
                total
            );
        }

        /// <summary>
        /// No permission check; returns every user who owns at least one dashboard.
        /// </summary>
        public IEnumerable<User> GetAllDashboardOwners()
        {
            var entities = MasterEntities.EFUsers.Where(u => u.Dashboards.Count > 0);
            return CreateModelsFromEntities(entities);
        }

        /// <summary>
        /// No permission check; returns every user who owns at least one favourite.
        /// </summary>
        public IEnumerable<User> GetAllFavouriteOwners()
        {
            var entities = MasterEntities.EFUsers.Where(u => u.Favourites.Count > 0);
            return CreateModelsFromEntities(entities);
        }

        /// <summary>
        /// Unpaged variant that passes a default PageRequest and keeps only the results.
        /// </summary>
        public IEnumerable<User> GetAllForAdministration(string search = null)
        {
            return GetAllForAdministration(
                request: new PageRequest(),
                search: search,
                group: null,
                territory: null,
                team: null,
                email: null,
                username: null,
                name: null
            ).Results;
        }

        public PageResponse<User> GetAllForAdministration(
            PageRequest request,
            string search = null,
            string group = null,
            string territory = null,
            string team = null,
            string email = null,
            string username = null,
            string name = null)
        {

            // Any one of the four administration permissions is enough to enter. The rows actually
            // visible are narrowed later by GetAccessibleUsersToAdminQuery.
            if (!IsAuthorisedToAdministerUsers())
                throw new NotAuthorisedException();

            // A sort on Username is redirected to the UserName_WithoutTrim entity property,
            // whatever casing the caller used for the column name.
            if (string.Equals(request.SortColumn, nameof(EFUser.Username), StringComparison.InvariantCultureIgnoreCase))
            {
                request.SortColumn = nameof(EFUser.UserName_WithoutTrim);
            }

            // When the sort column is a property that exists only on the model, the database query
            // runs without paging, and sorting and paging happen in memory after conversion.
            var sortByModelProperty = IsModelPropertySortColumn(request.SortColumn);

            // Starts from the caller's administrable scope rather than from all users.
            var accessibleUsers = GetAccessibleUsersToAdminQuery();

            if (!string.IsNullOrWhiteSpace(search))
            {
                // Case-insensitive substring match on either name or username. For example, "ann"
                // finds both "Joanna" and "ANNB".
                accessibleUsers = accessibleUsers.Where(u => u.Name.ToLower().Contains(search.ToLower()) || u.UserName_WithoutTrim.ToLower().Contains(search.ToLower()));
            }

            if (!string.IsNullOrWhiteSpace(email))
            {
                // Exact, case-insensitive email match, unlike the substring search above.
                accessibleUsers = accessibleUsers.Where(u => u.Email.ToLower() == email.ToLower());
            }

            if (!string.IsNullOrWhiteSpace(username))
            {
                // Exact, case-insensitive match on the untrimmed username column.
                accessibleUsers = accessibleUsers.Where(u => u.UserName_WithoutTrim.ToLower() == username.ToLower());
            }

            if (!string.IsNullOrWhiteSpace(name))
            {
                accessibleUsers = accessibleUsers.Where(u => u.Name.ToLower() == name.ToLower());
            }

            if (!string.IsNullOrWhiteSpace(group))
            {
                // Group, territory and team are compared with plain equality, so case sensitivity
                // depends on the database collation.
                accessibleUsers = accessibleUsers.Where(u => u.GroupName == group);
            }

            if (!string.IsNullOrWhiteSpace(territory))
            {
                accessibleUsers = accessibleUsers.Where(u => u.Territory == territory);
            }

            if (!string.IsNullOrWhiteSpace(team))
            {
                accessibleUsers = accessibleUsers.Where(u => u.Team == team);
            }

            // Callers who are not the super user never see super user or partner user accounts,
            // even with the AllUsers permission.
            if (!Master.AuthorisationRequestor.IsSuperUser())
            {
                accessibleUsers = accessibleUsers.Where(EFUser.IsNotSuperUserOrPartnerUserLinq());
            }

            // Passing an empty PageRequest in the model-sort case returns every matching row, so
            // that the in-memory paging below sees the full set.
            var entities = Query(out var total, accessibleUsers, sortByModelProperty ? new PageRequest() : request);

            var models = CreateModelsFromEntities(entities);

            // Applies the caller's sort and page to the converted models. For example, Skip 20 and
            // Take 10 keep models 21 to 30 after sorting.
            if (sortByModelProperty)
                models = models.AsQueryable().ApplyPageRequest(request);

            return new PageResponse<User>
            {
                Results = models,
                TotalCount = total
            };
        }

        /// <summary>
        /// No permission check; returns users with at least one UserDatabases row for the given
        /// database.
        /// </summary>
        public IEnumerable<User> GetAllForDatabase(DatabaseId databaseID)
        {
            var entities = MasterEntities.EFUsers.Where(u => u.UserDatabases.Any(ud => ud.DatabaseID == databaseID.Value));
            return CreateModelsFromEntities(entities);
        }

        public PageResponse<User> GetBF(PageRequest request)
        {
            // The caller needs the BudgetingAndForecasting permission to see this list at all.
            if (!IsAuthorisedForBf())
                throw new NotAuthorisedException("User must have Budgeting and Forecasting Profile Setting enabled");

            IQueryable<EFUser> entities = Query(out var total, query: null, request.SortColumn, request.SortDescending, request.Skip, request.Take);

            // Keeps users whose profile has a BudgetingAndForecasting setting with a true value.
            // As in GetAll, this filter follows Query, after the total was produced.
            var bfEnabledEntities = entities.Where(user => user.Profile.ProfileSettings.Any(profileSetting => profileSetting.Name == Constants.Constant.BudgetingAndForecasting && profileSetting.Value));

            return new PageResponse<User>(
                bfEnabledEntities.Select(CreateModelFromEntity),
                total
            );
        }

        /// <summary>
        /// With checkAuth true, the private overload demands Administration_AllUsers specifically;
        /// group, territory or team rights are not enough.
        /// </summary>
        public User GetByID(int id)
        {
            return GetByID(id, checkAuth: true);
        }

        public User GetByGlobalID(GlobalIdentifier id)
        {
            return GetByGlobalID(id, checkAuth: true);
        }

        /// <summary>
        /// No permission check. The lookup goes through GetUserByUsername rather than the
        /// null-returning FindUserByUsername.
        /// </summary>
        public User WithoutAuth_GetByUserName(string userName)
        {
            var entity = UnauthenticatedUserContext.GetUserByUsername(userName);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Exact string match on the licence, with no permission check.
        /// </summary>
        public int GetCountOfAllUsersForLicenceType(string licenceType)
        {
            return MasterEntities.EFUsers.Count(user => user.DorlavexLicence == licenceType);
        }

        /// <summary>
        /// Scoped to the users the caller may administer. A caller with no administration
        /// permission therefore gets three empty lists.
        /// </summary>
        public (IEnumerable<string> groups, IEnumerable<string> territories, IEnumerable<string> teams) GetGroupsTerritoriesTeamsForAdministration()
        {
            var accessibleUsers = GetAccessibleUsersToAdminQuery();

            // Only the three columns are fetched and then materialised, so the de-duplication
            // below runs in memory.
            var groupTerritoriesTeams = accessibleUsers.Select(u =>
                new
                {
                    u.GroupName,
                    u.Territory,
                    u.Team
                }).ToList();

            // Distinct runs before blank values are removed, and the result is ordered with the
            // default string comparer. For example, "West", "", "East" and "West" become "East"
            // then "West".
            var groups = groupTerritoriesTeams.Select(x => x.GroupName)
                                              .Distinct()
                                              .Where(s => !string.IsNullOrWhiteSpace(s))
                                              .OrderBy(s => s);

            var territories = groupTerritoriesTeams.Select(x => x.Territory)
                                                   .Distinct()
                                                   .Where(s => !string.IsNullOrWhiteSpace(s))
                                                   .OrderBy(s => s);

            var teams = groupTerritoriesTeams.Select(x => x.Team)
                                             .Distinct()
                                             .Where(s => !string.IsNullOrWhiteSpace(s))
                                             .OrderBy(s => s);

            return (groups, territories, teams);
        }

        /// <summary>
        /// No permission check; converts the lazily loaded super user entity.
        /// </summary>
        public User GetDorlavexUser()
        {
            return CreateModelFromEntity(SuperUserEntity);
        }

        /// <summary>
        /// Falls back to an SVG of the user's initials, built from the name, when no stored picture
        /// is returned.
        /// </summary>
        public byte[] GetProfilePicture(int id)
        {
            var entity = GetEntityByID(id);
            return LoadProfilePicture(id) ?? GenerateUserInitialsImage.AsSvg(entity.Name);
        }

        /// <summary>
        /// Returns the MIME type alongside the bytes so that callers can serve either a stored
        /// picture or the generated SVG.
        /// </summary>
        public (string mimeType, byte[] content) GetProfilePicture(string userName)
        {
            byte[] content;
            string mimeType;

            try
            {
                var entity = UnauthenticatedUserContext.GetUserByUsername(userName);
                content = LoadProfilePicture(entity.ID);
                // Any stored bytes are labelled "image/png"; only the generated fallback is
                // labelled SVG.
                mimeType = content != null ? "image/png" : "image/svg+xml";
                content = content ?? GenerateUserInitialsImage.AsSvg(entity.Name);
            }
            catch (NotFoundException)
            {
                // An unknown username still yields an initials image, built from the name the
                // caller passed in.
                content = GenerateUserInitialsImage.AsSvg(userName);
                mimeType = "image/svg+xml";
            }

            return (mimeType, content);
        }

        public IEnumerable<User> GetSourceOwners(int sourceID)
        {
            // The owner IDs come from the loaded source, and EF turns the Contains below into an
            // IN list over those IDs.
            var source = Master.SyncEntities.EFSources.Find(sourceID);
            var ownerIDs = source.SourceOwners.Select(o => o.OwnerID);
            var owners = MasterEntities.EFUsers.Where(u => ownerIDs.Contains(u.ID));
            return CreateModelsFromEntities(owners);
        }

        public IEnumerable<AccessibleDatabase> GetUserAccessibleDatabases(int userID)
        {
            // Eagerly loads each UserDatabases row together with its Database and DefaultPeriod,
            // which UserDatabasesCollection uses to build the result.
            var user = MasterEntities.EFUsers
                .Include(u => u.UserDatabases.Select(ud => ud.Database))
                    .Include(u => u.UserDatabases.Select(ud => ud.DefaultPeriod))
                .SingleOrDefault(u => u.ID == userID);

            // Converts the user's database rows into AccessibleDatabase objects using the period
            // and database repositories.
            var userDatabasesCollection = new UserDatabasesCollection(DefinedPeriodContext, DatabaseRepository, user.UserDatabases.ToList());

            return userDatabasesCollection.ToPermissionObjects();
        }

        /// <summary>
        /// Reads the ProfilePicture column directly over ADO.NET in fixed chunks. It returns null
        /// when the user row is absent or when anything throws, so callers fall back to the
        /// initials image.
        /// </summary>
        public byte[] LoadProfilePicture(int userID)
        {
            /*
             * EF does not support the streaming of BLOBs out of SQL data. We bypass EF here to get the stream.
            */
            using (SqlConnection conn = Master.MasterSqlConnection)
            {
                // Read chunk from database
                try
                {
                    using (SqlCommand cmd = new SqlCommand("select ProfilePicture from dbo.Users where ID = @userID", conn))
                    {
                        cmd.Parameters.AddWithValue("@userID", userID);

                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                using (var mem = new MemoryStream())
                                {
                                    // Each GetBytes call asks for up to 256 bytes starting at the
                                    // running offset.
                                    const int CHUNK_SIZE = 256;
                                    long index = 0;
                                    byte[] chunk;
                                    long charsRead;
                                    do
                                    {
                                        chunk = new byte[CHUNK_SIZE];
                                        charsRead = dr.GetBytes(0, index, chunk, 0, CHUNK_SIZE);
                                        mem.Write(chunk, 0, (int) charsRead);
                                        index += charsRead;
                                    } while (charsRead == CHUNK_SIZE);

                                    return mem.ToArray();
                                }
                            } 

                            return null;
                        }
                    }

                }
                catch (Exception)
                {
                    // Every exception is swallowed here, including a failure to read the column,
                    // and null is returned.
                    return null;
                }
            }
        }

        /// <summary>
        /// Orders by ID and uses the exact-match email, username and name filters of the
        /// administration listing. The same administration permission and scope rules apply, and
        /// the total count is dropped.
        /// </summary>
        public IEnumerable<User> Search(SearchUsersParameters searchParameters, BasicPageRequest paginationParameters)
        {
            var request = new PageRequest
            {
                Skip = paginationParameters.Skip,
                Take = paginationParameters.Take,
                SortColumn = nameof(User.ID)
            };

            return GetAllForAdministration(
                request: request,
                search: null,
                group: null,
                territory: null,
                team: null,
                email: searchParameters.Email,
                username: searchParameters.Username,
                name: searchParameters.Name).Results;
        }

        public void SetUserLicence(UserId userID, string dorlavexLicence = null, bool? crmLicence = null, bool? rebatesLicence = null)
        {
            // An invalid licence string is rejected with ArgumentException before any permission
            // check or lookup. Null means the licence is left unchanged.
            if (dorlavexLicence != null && !IsValidDorlavexLicenseValue(dorlavexLicence))
                throw new ArgumentException("Invalid value", nameof(dorlavexLicence));

            UserAuthoriser.AuthoriseCanAdministerUser(userID);

            var entity = GetEntityByID(userID.Value);

            // Template users bypass the licence validator; all other users have the requested
            // licence combination validated against the current entity.
            if (!entity.IsTemplate)
            {
                var request = new LicenceRequest(entity, dorlavexLicence, crmLicence, rebatesLicence, false);
                LicenceRequestValidator.Validate(request);
            }


            var originalDorlavexLicence = entity.DorlavexLicence;
            var originalCrmLicence = entity.CRMLicence;
            var originalRebatesLicence = entity.RebatesLicence;

            // Each null argument keeps the current value. For example, passing only crmLicence
            // true changes CRM and leaves the other two licences as they were.
            entity.DorlavexLicence = dorlavexLicence ?? originalDorlavexLicence;
            entity.CRMLicence = crmLicence ?? originalCrmLicence;
            entity.RebatesLicence = rebatesLicence ?? originalRebatesLicence;

            // Switching to the Viewer licence also moves the user onto the viewer profile.
            ForceViewerProfileForViewerLicence(entity);

            entity.ModifiedOn = DateTime.UtcNow;

            // All three fields are audited on every call, even when old and new values are equal.
            AuditLogger.LogUserFieldUpdated(entity, nameof(User.DorlavexLicence), originalDorlavexLicence, entity.DorlavexLicence);
            AuditLogger.LogUserFieldUpdated(entity, nameof(User.CRMLicence), originalCrmLicence.ToString(), entity.CRMLicence.ToString());
            AuditLogger.LogUserFieldUpdated(entity, nameof(User.RebatesLicence), originalRebatesLicence.ToString(), entity.RebatesLicence.ToString());
            // The MasterLogger entry is written before SaveChanges, from the in-memory entity
            // state.
            MasterLogger.LogUsers(CreateModelFromEntity(entity), OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(entity?.ProfileID)?.Name);

            MasterEntities.SaveChanges();
        }

        public string GetUserEmail(int id)
        {
            return GetEntityByID(id).Email;
        }

        public void Update(IUserModel model, bool checkAuth = true)
        {
            // With checkAuth true, only the right to administer this user is checked; the profile
            // in the model is not checked for assignability.
            if (checkAuth)
            {
                // We can check auth of the profile here if we want.
                // I do not currently because we are being extremely permissive and want to allow people to clear their profile ID (clear access to this user) if they have permission to administer them.
                UserAuthoriser.AuthoriseCanAdministerUser(UserId.From(model.ID));
            }

            // Trims username and email and turns null group, team and territory into empty strings
            // before validation sees them.
            PrepareModel(model);
            // Binds to the IUserModel overload, which validates a User copy of the model.
            Validate(model);

            var entity = GetEntityByID(model.ID);
            // The profile and email are captured before mapping so that the profile cleanup and
            // the email-change check can compare old against new.
            var originalUserProfile = entity.Profile;
            var originalEmail = entity.Email;
            var newEmailAddress = model.Email;
            entity.ModifiedOn = DateTime.UtcNow;

            // Copies the stored GlobalID onto the model, so mapping the model back cannot change
            // the user's global identifier.
            model.GlobalID = entity.GlobalID;

            // The request carries both the current entity and the requested model, so the
            // validator sees the licence before and after the change.
            var request = new LicenceRequest(entity, model);
            LicenceRequestValidator.Validate(request);

            MapModelToEntity(model, entity);

            ForceViewerProfileForViewerLicence(entity);

            // Deletes the user's personal profile if mapping moved the user onto a different
            // profile.
            CleanUpUserProfileIfRequired(entity, originalUserProfile);

            MasterLogger.LogUsers(CreateModelFromEntity(entity), OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(entity?.ProfileID)?.Name);

            // Read after mapping, so the language the update just set is the one used for the
            // email-change notification.
            var userLanguage = GetLanguageSetting(entity);
            // Raises the email-changed event and audit entry only when an old email existed and
            // differs. This runs before the SaveChanges below.
            HandleUserEmailChange(model, originalEmail, newEmailAddress, userLanguage?.Value);

            MasterEntities.SaveChanges();
        }

        public void UpdateUserManagedSettings(UserId userID, IUserManagedSettings settings)
        {
            // Users may change their own managed settings; otherwise the caller must be able to
            // administer this user.
            UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(userID);

            var entity = FindEntityByID(userID.Value);
            var originalEmail = entity.Email;

            // Only the email is trimmed on this path; username, group, team and territory are left
            // as they are.
            PrepareModel((IUserCommunication) settings);

            var model = new User();
            // Limits the copy to the properties declared on IUserManagedSettings, so fields
            // outside that interface on the entity stay unchanged.
            var managedSettingsProps = typeof(IUserManagedSettings).GetAllPropertyNames();
            MapModelToEntity(settings, entity, managedSettingsProps);

            // Builds a full model from the updated entity, so that Validate checks the user as a
            // whole, including uniqueness of name and email.
            MapEntityToModel(entity, model);

            // An empty email is rejected first, with REQUIRED_PROPERTY, before the general
            // validation runs.
            ValidateUserManagedSettings(settings);
            Validate(model);

            // A null agenda setting clears the next run. Otherwise a daily schedule is computed
            // from the entity's timezone and agenda time, read back from the entity after the
            // copy.
            entity.CRMAgendaNextRun = settings.CRMEmailMyAgenda == null
                ? (DateTime?) null
                : ScheduleHelper.CalculateNextRun(new Schedule
                {
                    Frequency = "Daily",
                    Timezone = entity.Timezone,
                    Time = entity.CRMEmailMyAgenda
                });

            MasterLogger.LogUsers(model, OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(model?.ProfileID)?.Name);

            // Passes the language from the incoming settings rather than the stored setting row.
            HandleUserEmailChange(model, originalEmail, model.Email, settings.Language);

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Skips the permission check but still excludes external users.
        /// </summary>
        public IEnumerable<User> WithoutAuth_GetAll()
        {
            return GetAll(checkAuth: false, includeExternal: false);
        }

        /// <summary>
        /// Skips the administration and share checks but requires the BudgetingAndForecasting
        /// permission.
        /// </summary>
        public IEnumerable<User> WithBfAuth_GetAll()
        {
            return GetAll(checkAuth: false, includeExternal: false, checkBfAuth: true);
        }

        /// <summary>
        /// Despite the prefix, GetAllForDisplay still throws when getAllUsers is true and the
        /// caller lacks both the administration and share permissions.
        /// </summary>
        public IEnumerable<User> WithoutAuth_GetAllForDisplay(bool getAllUsers)
        {
            return GetAllForDisplay(getAllUsers);
        }

        public IEnumerable<User> WithoutAuth_GetAllWhoCanReceiveBuildFailures()
        {
            // The handler picks users from all EFUsers, using the mapper to turn each entity into
            // an authorisation requestor.
            var handler = new NotifyBuildFailuresQueryHandler(MasterEntities.EFUsers, EFUserToAuthorisationRequestorMapper);
            return CreateModelsFromEntities(handler.Handle());
        }

        public IEnumerable<User> WithoutAuth_GetAllWhoCanReceiveSyncFailures()
        {
            var handler = new NotifySyncFailuresQueryHandler(MasterEntities.EFUsers, EFUserToAuthorisationRequestorMapper);
            return CreateModelsFromEntities(handler.Handle());
        }

        public User WithoutAuth_GetByID(int id)
        {
            return GetByID(id, checkAuth: false);
        }

        public User WithoutAuth_GetByGlobalID(GlobalIdentifier id)
        {
            return GetByGlobalID(id, checkAuth: false);
        }

        /// <summary>
        /// As in GetBF, Select binds to the in-memory overload. The returned sequence is deferred,
        /// and each enumeration runs the ID query again.
        /// </summary>
        public IEnumerable<User> WithoutAuth_GetMany(IList<int> ids)
        {
            var entities = MasterEntities.EFUsers.Where(u => ids.Contains(u.ID));
            return entities.Select(CreateModelFromEntity);
        }

        /// <summary>
        /// This is a direct write - no rollback - do not use.
        /// </summary>
        [Obsolete("This method should only be used by test code.")]
        public void WithoutLicenceCheck_Create(User user)
        {
            // Creates with licence validation off but authorisation checks on.
            CreateUser(user, false, true);
        }

        /// <summary>
        /// No permission check; sets the lock flag and saves at once.
        /// </summary>
        public void LockUserByID(int id)
        {
            var efUser = GetEntityByID(id);
            efUser.IsLocked = true;
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Internal counterpart used by ActivateExternalUser; it performs no permission check of
        /// its own.
        /// </summary>
        internal void UnlockUserByID(UserId id)
        {
            var efUser = GetEntityByID(id.Value);
            efUser.IsLocked = false;
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Unpaged variant of GetBF; the same BudgetingAndForecasting permission is required.
        /// </summary>
        public IEnumerable<User> GetBF()
        {
            return GetBF(new PageRequest()).Results;
        }

        /// <summary>
        /// A user with no profile and any licence other than Viewer gets a new personal profile
        /// named after the username and flagged IsUserProfile. CleanUpUserProfileIfRequired later
        /// removes such a profile once the user moves off it.
        /// </summary>
        private static void AddSpecificUserProfileIfRequired(EFUser model)
        {
            if (model.ProfileID == null && model.DorlavexLicence != "Viewer")
            {
                model.Profile = new Profile
                {
                    Name = model.Username,
                    IsUserProfile = true
                };
            }
        }

        /// <summary>
        /// Raises a UserEmailChangedEvent and writes an audit entry when the email really changed.
        /// The display name falls back to the username when Name is blank.
        /// </summary>
        private void HandleUserEmailChange(IUserModel user, string currentEmailAddress, string newEmailAddress, string userLanguage)
        {
            if (!HasUsersEmailAddressBeenUpdatedAndIsValid(currentEmailAddress, newEmailAddress))
            {
                return;
            }

            Master.EventBus.Notify(new UserEmailChangedEvent(
                (string) Master.Organisation.Subdomain.GetValueOrDefault((Subdomain) null),
                newEmailAddress,
                currentEmailAddress,
                string.IsNullOrWhiteSpace(user.Name) ? ((IUserIdentifier)user).Username : user.Name,
                userLanguage
                ));

            AuditLogger.LogEmailChangedAndPersist(user, currentEmailAddress, newEmailAddress);
        }

        public static bool HasUsersEmailAddressBeenUpdatedAndIsValid(string currentEmail, string newEmail)
        {
            if (String.IsNullOrEmpty(currentEmail))
            {
                return false;
            }

            if (currentEmail != newEmail)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies every property from the source, then replaces the fields that must be unique or
        /// belong to the new account. ID 0 marks the user as not yet saved.
        /// </summary>
        private static User CreateClonedUserModel(User sourceUserModel, User cloneOptions)
        {
            var user = new User();
            user.CopyProperties(sourceUserModel);
            user.ID = 0;

            user.Username = cloneOptions.Username;
            user.Password = cloneOptions.Password;
            user.Name = cloneOptions.Name;
            user.Email = cloneOptions.Email;
            user.IsLDAPAuthenticated = cloneOptions.IsLDAPAuthenticated;
            user.IsSSOAuthenticated = cloneOptions.IsSSOAuthenticated;

            user.ModifiedOn = DateTime.UtcNow;
            // The clone starts with no profile, no login history, no failed attempts and no
            // template flag, whatever the source had.
            user.ProfileID = null;
            user.LastLogin = null;
            user.LastPasswordChange = null;
            user.FailedLoginAttempts = 0;
            user.NextLoginAttempt = null;
            user.IsTemplate = false;

            // Optional contact and grouping fields from cloneOptions override the source only when
            // non-empty; otherwise the source's values are kept.
            if (!string.IsNullOrEmpty(cloneOptions.Phone))
            {
                user.Phone = cloneOptions.Phone;
            }

            if (!string.IsNullOrEmpty(cloneOptions.Mobile))
            {
                user.Mobile = cloneOptions.Mobile;
            }

            if (!string.IsNullOrEmpty(cloneOptions.Group))
            {
                user.Group = cloneOptions.Group;
            }

            if (!string.IsNullOrEmpty(cloneOptions.Territory))
            {
                user.Territory = cloneOptions.Territory;
            }

            if (!string.IsNullOrEmpty(cloneOptions.Team))
            {
                user.Team = cloneOptions.Team;
            }

            return user;
        }

        /// <summary>
        /// Removes the old profile only when it was a personal profile and the user now points at a
        /// different one. For example, moving from personal profile 12 to shared profile 3 removes
        /// 12, while keeping 12 leaves it.
        /// </summary>
        private void CleanUpUserProfileIfRequired(EFUser entity, Profile currentProfile)
        {
            if (currentProfile == null)
            {
                return;
            }

            // if the user originally has a unique profile that is only in use by them, delete it.
            if (entity.ProfileID != currentProfile.ID && currentProfile.IsUserProfile)
            {
                MasterEntities.Profiles.Remove(currentProfile);
            }
        }

        /// <summary>
        /// Creates the cloned user and copies settings, custom actions, the profile and,
        /// optionally, favourites, folder and database permissions from the source. This all
        /// happens inside one master DbContext transaction.
        /// </summary>
        private void CloneUser(User clonedUserModel, AdministrableUserId sourceUserID, bool copyFolderPermissions, bool copyDatabasePermissions, bool copyFavourites, bool forcePasswordChange)
        {
            var entity = new EFUser();

            MapModelToEntity((IUserModel) clonedUserModel, entity);
            var request = new LicenceRequest(entity);
            // Licence validation runs on the mapped entity before it is added, so a licence
            // refusal happens before the transaction starts.
            LicenceRequestValidator.Validate(request);
            entity.GlobalID = GuidProvider.NewV7Guid();

            MasterEntities.EFUsers.Add(entity);

            // The transaction starts after Add but before the first save, so the new row and all
            // copied data are committed together at the end.
            MasterDbContextTransactionManager.StartMasterDbContextTransaction();

            if (!entity.IsLDAPAuthenticated)
            {
                if (!String.IsNullOrEmpty(clonedUserModel.Password))
                {
                    // The private SetPassword applies the password policy, saves and raises a
                    // password-changed event. When a password is given, the new row is first
                    // written here, inside the transaction.
                    SetPassword(entity, clonedUserModel.Password);
                }

                if (forcePasswordChange)
                {
                    // Runs after SetPassword, so the LastPasswordChange timestamp set there is
                    // cleared again when a password change is forced.
                    ExpirePassword(entity);
                }
            }

            AuditLogger.LogUserCreated(entity);

            // Clears login attempts recorded under the new username before the account is first
            // saved.
            UserLoginAttemptContext.ResetLoginAttempts(Username.From(entity.Username));
            // This save assigns the new entity's ID, which every CloneForUser call below needs.
            MasterEntities.SaveChanges();
            // Removes any settings for the new user before the source user's settings are copied
            // across.
            SettingContext.PurgeForUser(entity);
            UserSettingRepository.CloneForUser(sourceUserID, UserId.From(entity.ID));
            Master.CustomActions.CloneForUser(sourceUserID.Value, entity);
            Master.Profiles.CloneForUser(sourceUserID.Value, entity.ID);

            if (copyFavourites)
            {
                Favourites.CloneForUser(UserId.From(sourceUserID.Value), UserId.From(entity.ID));
            }

            if (copyFolderPermissions)
            {
                Folders.CloneForUser(UserId.From(sourceUserID.Value), UserId.From(entity.ID));
            }

            if (copyDatabasePermissions)
            {
                Master.UserDatabase.CloneForUser(UserId.From(sourceUserID.Value), UserId.From(entity.ID));
            }

            // Saves the optional copies before committing, so the commit covers every change made
            // since the transaction started.
            MasterEntities.SaveChanges();
            MasterDbContextTransactionManager.CommitMasterDbContextTransaction();

            // Hands the new ID back to the model that Clone returns.
            clonedUserModel.ID = entity.ID;

            MasterLogger.LogUsers(CreateModelFromEntity(entity), OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(entity?.ProfileID)?.Name);
        }

        private void CreateUser(User user, bool validateLicence = true, bool checkAuth = true)
        {
            // Creating an external user needs the ExternalLinks permission. checkAuth does not
            // turn this check off.
            if (HasExternalUserLicence(user) && !IsAuthorisedToShareExternally())
                throw new NotAuthorisedException();

            // For other users with checkAuth true, the caller needs some administration right and
            // must be allowed to assign the requested profile, if there is one.
            if (!HasExternalUserLicence(user) && checkAuth)
            {
                UserAuthoriser.AuthoriseCanAdministerSomeUsers();

                if (user.ProfileID != null && !UserAuthoriser.CurrentUserCanAssignProfile(user.ProfileID.Value))
                    throw new NotAuthorisedException();
            }

            PrepareModel(user);
            // Binds to the User overload, which checks uniqueness, profile existence and the
            // licence value.
            Validate(user);

            user.ModifiedOn = DateTime.UtcNow;

            var entity = new EFUser();
            MapModelToEntity((IUserModel) user, entity);

            if (validateLicence)
            {
                var request = new LicenceRequest(entity);
                LicenceRequestValidator.Validate(request);
            }

            // Runs before the viewer rule, and skips Viewer users, who receive the viewer profile
            // instead.
            AddSpecificUserProfileIfRequired(entity);

            // Each new user gets a fresh version 7 GUID as its global identifier.
            entity.GlobalID = GuidProvider.NewV7Guid();

            MasterEntities.EFUsers.Add(entity);
            AuditLogger.LogUserCreated(entity);
            // For Viewer users this replaces any profile ID with the viewer profile before the
            // save below.
            ForceViewerProfileForViewerLicence(entity);

            UserLoginAttemptContext.ResetLoginAttempts(Username.From(entity.Username));
            MasterEntities.SaveChanges();
            // Copies the database ID back onto the caller's model. CreatePartnerUser and Clone
            // callers read it from there.
            user.ID = entity.ID;

            MasterLogger.LogUsers(user, OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(user?.ProfileID)?.Name);
        }

        private void ForceViewerProfileForViewerLicence(EFUser entity)
        {
            // The original profile is kept so that the audit entry records old and new values. The
            // entry is written even when nothing changed.
            var profileID = entity.ProfileID;

            if (entity.DorlavexLicence == "Viewer")
            {
                entity.ProfileID = Master.Profiles.GetViewerProfile().ID;
            }

            AuditLogger.LogUserFieldUpdated(entity, "Profile", profileID?.ToString(), entity.ProfileID?.ToString());
        }

        /// <summary>
        /// Builds the set of users the caller may administer. AllUsers gives every user; otherwise
        /// the group, territory and team scopes the caller holds are combined with Union.
        /// </summary>
        private IQueryable<EFUser> GetAccessibleUsersToAdminQuery()
        {
            IQueryable<EFUser> accessibleUsers = null;

            if (Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_AllUsers))
            {
                accessibleUsers = MasterEntities.EFUsers;
            }
            else
            {
                // A scope counts only when the caller holds the permission and has a non-blank
                // value of their own. For example, with group and team rights, group "Sales" and a
                // blank team, only users in "Sales" are returned.
                if (Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_UsersInSameGroup) && !string.IsNullOrWhiteSpace(Master.User.Group))
                {
                    var queryableUsersInSameGroup = MasterEntities.EFUsers.Where(u => u.GroupName == Master.User.Group);
                    accessibleUsers = accessibleUsers != null ? accessibleUsers.Union(queryableUsersInSameGroup) : queryableUsersInSameGroup;
                }
                
                if (Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_UsersInSameTerritory) && !string.IsNullOrWhiteSpace(Master.User.Territory))
                {
                    var queryableUsersInSameTerritory = MasterEntities.EFUsers.Where(u => u.Territory == Master.User.Territory);
                    accessibleUsers = accessibleUsers != null ? accessibleUsers.Union(queryableUsersInSameTerritory) : queryableUsersInSameTerritory;
                }

                if (Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_UsersInSameTeam) && !string.IsNullOrWhiteSpace(Master.User.Team))
                {
                    var queryableUsersInSameTeam = MasterEntities.EFUsers.Where(u => u.Team == Master.User.Team);
                    accessibleUsers = accessibleUsers != null ? accessibleUsers.Union(queryableUsersInSameTeam) : queryableUsersInSameTeam;
                }

                if (accessibleUsers == null)
                {
                    // With no usable scope the result is an empty in-memory queryable, so later
                    // filters and paging simply yield nothing.
                    accessibleUsers = new List<EFUser>().AsQueryable();
                }
            }

            return accessibleUsers;
        }

        private IEnumerable<User> GetAll(bool checkAuth = true, bool includeExternal = false, bool checkBfAuth = false)
        {
            // Unpaged variant built on a default PageRequest, keeping only the results.
            return GetAll(new PageRequest(), checkAuth, includeExternal, checkBfAuth).Results;
        }

        public IEnumerable<User> GetAllForDisplay(bool getAllUsers)
        {
            if (getAllUsers && !IsAuthorisedToAdministerUsers() && !IsAuthorisedToShare())
                throw new NotAuthorisedException();

            // Loads every user, external ones included, without the administration check. The
            // display handler then narrows the list using the caller's authorisation and the
            // getAllUsers flag.
            var filteredUsers = GetAll(new PageRequest(), checkAuth: false, includeExternal: true);
            var query = new GetListOfUsersForDisplayQuery() { AuthorisationUser = Master.AuthorisationRequestor, GetAllUsers = getAllUsers, Users = filteredUsers.Results, };
            var handler = new GetListOfUsersForDisplay();
            return handler.Handle(query);
        }

        /// <summary>
        /// With checkAuth false, any user can be loaded by ID with no permission check at all.
        /// </summary>
        private User GetByID(int id, bool checkAuth = true)
        {
            // Please always use checkAuth by default - there is legitimate cases to disable the check - if you do so, be sure about what you are doing, comment it and have a code review on this change.
            if (checkAuth)
            {
                Master.Authorise(Constants.Constant.Administration_AllUsers);
            }

            return UnauthenticatedUserContext.GetByID(id);
        }

        private User GetByGlobalID(GlobalIdentifier id, bool checkAuth = true)
        {
            // Please always use checkAuth by default - there is legitimate cases to disable the check - if you do so, be sure about what you are doing, comment it and have a code review on this change.
            if (checkAuth)
            {
                Master.Authorise(Constants.Constant.Administration_AllUsers);
            }

            return UnauthenticatedUserContext.GetByGlobalID(id);
        }

        /// <summary>
        /// True if the caller holds any one of the four user-administration permissions.
        /// </summary>
        public bool IsAuthorisedToAdministerUsers()
        {
            return Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_AllUsers) ||
                   Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_UsersInSameGroup) ||
                   Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_UsersInSameTerritory) ||
                   Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.Administration_UsersInSameTeam);
        }

        private bool IsAuthorisedForBf()
        {
            return this.Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.BudgetingAndForecasting);
        }

        public bool IsAuthorisedToShare()
        {
            return Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.ShareWithUsers);
        }

        private bool IsAuthorisedToShareExternally()
        {
            return Master.AuthorisationRequestor.IsAuthorised(Constants.Constant.ExternalLinks);
        }

        /// <summary>
        /// Also true when the user carries the external profile, so HasExternalUserProfile is
        /// covered by this check. The external profile is looked up on each call.
        /// </summary>
        private bool HasExternalUserLicence(User user)
        {
            // This is currently required because of validation - Model binding sets to viewer area if we do not. Model Binding is currently limited because of the shared use of both EF models and view models.
            return user.DorlavexLicence == "External" || user.ProfileID == Master.Profiles.GetExternalProfile().ID;
        }

        /// <summary>
        /// Checks only the profile, ignoring the licence.
        /// </summary>
        private bool HasExternalUserProfile(User user)
        {
            // This is currently required because of validation - Model binding sets to viewer area if we do not. Model Binding is currently limited because of the shared use of both EF models and view models.
            return user.ProfileID == Master.Profiles.GetExternalProfile().ID;
        }

        public UserGuid GetGlobalIdFromId(UserId id)
        {
            return GetGlobalIdFromId(id, checkAuth: true);
        }

        public UserGuid WithoutAuth_GetGlobalIdFromId(UserId id)
        {
            return GetGlobalIdFromId(id, checkAuth: false);
        }

        public UserId GetIdFromGlobalId(UserGuid globalID)
        {
            return GetIdFromGlobalId(globalID, checkAuth: true);
        }

        public UserId WithoutAuth_GetIdFromGlobalId(UserGuid globalID)
        {
            return GetIdFromGlobalId(globalID, checkAuth: false);
        }

        /// <summary>
        /// With checkAuth true, Administration_AllUsers is required, as for GetByID.
        /// </summary>
        private UserGuid GetGlobalIdFromId(UserId id, bool checkAuth = true)
        {
            if (checkAuth)
            {
                Master.Authorise(Constants.Constant.Administration_AllUsers);
            }

            return UnauthenticatedUserContext.GetGlobalIdFromId(id);
        }

        private UserId GetIdFromGlobalId(UserGuid globalID, bool checkAuth = true)
        {
            if (checkAuth)
            {
                Master.Authorise(Constants.Constant.Administration_AllUsers);
            }

            return UnauthenticatedUserContext.GetIdFromGlobalId(globalID);
        }

        /// <summary>
        /// True when at least one user has the exact licence string "Partner".
        /// </summary>
        public bool IsThereAPartnerUser()
        {
            return MasterEntities.EFUsers.Any(user => user.DorlavexLicence == "Partner");
        }

        /// <summary>
        /// No permission check. The group is stored as given, without the trimming or null-to-empty
        /// conversion that PrepareModel applies.
        /// </summary>
        public void SetGroup(int userID, string group)
        {
            var user = GetEntityByID(userID);
            user.GroupName = group;
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// No permission check; records the login time, saves and writes a MasterLogger entry.
        /// </summary>
        public void SetLastLogin(int userID, DateTime lastLogin)
        {
            var user = GetEntityByID(userID);
            user.LastLogin = lastLogin;
            MasterEntities.SaveChanges();
            MasterLogger.LogUsers(CreateModelFromEntity(user), OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(user?.ProfileID)?.Name);
        }

        /// <summary>
        /// Requires the right to administer the user. SingleOrThrow fails if no user has this ID.
        /// </summary>
        public void ExpirePassword(UserId userID)
        {
            UserAuthoriser.AuthoriseCanAdministerUser(userID);

            var entity = UserQueryable.SingleOrThrow(u => u.ID == userID.Value);

            ExpirePassword(entity);

            this.Master.MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Resets login attempts for the username and clears LastPasswordChange. It does not save;
        /// callers save afterwards.
        /// </summary>
        private void ExpirePassword(EFUser user)
        {
            UserLoginAttemptContext.ResetLoginAttempts(Username.From(user.Username));
            user.LastPasswordChange = null;
        }

        public void SetPassword(UserId userID, string password)
        {
            SetPassword(GetEntityByID(userID.Value), password);
        }

        /// <summary>
        /// Looks the user up by username, then applies the same policy, authorisation and
        /// notification steps as the ID overload.
        /// </summary>
        public void SetPassword(string username, string password)
        {
            SetPassword(UnauthenticatedUserContext.GetUserByUsername(username), password);
        }

        /// <summary>
        /// Skips the blank check, the password policy, the authorisation check, the change event
        /// and the login-attempt reset. It only hashes, stamps the change time and saves.
        /// </summary>
        public void SetPasswordNoAuth(IPasswordDetailsAndMeta user, string password)
        {
            SetPasswordHash(user, password);
            user.LastPasswordChange = DateTime.UtcNow;

            MasterEntities.SaveChanges();
        }

        public void SetTeam(UserId userID, string team)
        {
            // Requires the right to administer the user; the team is stored as given.
            UserAuthoriser.AuthoriseCanAdministerUser(userID);

            var user = GetEntityByID(userID.Value);
            user.Team = team;
            MasterEntities.SaveChanges();
        }

        public void SetTerritory(UserId userID, string territory)
        {
            UserAuthoriser.AuthoriseCanAdministerUser(userID);

            var user = GetEntityByID(userID.Value);
            user.Territory = territory;
            MasterEntities.SaveChanges();
        }

        public void SetTimezone(UserId userID, string timezone)
        {
            // The users themselves may change their own timezone, as may anyone who can administer
            // them.
            UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(userID);

            var user = GetEntityByID(userID.Value);
            user.Timezone = timezone;
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// The caller must be able to administer the user and to assign the profile. Unlike Update,
        /// this does not remove a personal profile the user is leaving.
        /// </summary>
        public void SetUserProfile(UserId userID, int profileID)
        {
            UserAuthoriser.AuthoriseCanAdministerUser(userID);

            if (!UserAuthoriser.CurrentUserCanAssignProfile(profileID))
                throw new NotAuthorisedException();

            var entity = GetEntityByID(userID.Value);

            var profileIDOriginalValue = entity.ProfileID;
            entity.ProfileID = profileID;
            entity.ModifiedOn = DateTime.UtcNow;

            AuditLogger.LogUserFieldUpdated(entity, "Profile", profileIDOriginalValue?.ToString(), entity.ProfileID.ToString());

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// No permission check; sets the next agenda run and the modified time, then saves.
        /// </summary>
        public void UpdateCRMAgendaNextRun(int userID, DateTime dateTime)
        {
            var entity = GetEntityByID(userID);

            entity.CRMAgendaNextRun = dateTime;
            entity.ModifiedOn = DateTime.UtcNow;
            MasterEntities.SaveChanges();
            MasterLogger.LogUsers(CreateModelFromEntity(entity), OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(entity?.ProfileID)?.Name);
        }

        private void SetPassword(EFUser user, string password)
        {
            // A blank or whitespace-only password is rejected before the policy check.
            if (string.IsNullOrWhiteSpace(password))
                throw new NotValidException(new Report("User", "Password", new List<Message>
                {
                    new Message("CANNOT_SET_BLANK_PASSWORD")
                }));

            // The policy check is given the username as well as the password.
            if (!SystemSettingRepository.IsPasswordValid(password, user.Username))
            {
                throw new NotValidException(new Report("User", "Password", new List<Message>
                {
                    new Message("PASSWORD_DOES_NOT_CONFORM_TO_POLICY")
                }));
            }

            // Authorisation runs after the policy checks. A policy violation is therefore reported
            // before a permission failure.
            UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(UserId.From(user.ID));

            // Stamps the change time, replaces the hash and saves before notifying.
            user.LastPasswordChange = DateTime.UtcNow;
            SetPasswordHash(user, password);
            MasterEntities.SaveChanges();
            MasterLogger.LogUsers(CreateModelFromEntity(user), OrganisationProvider.Organisation.ID, Master.Profiles.FindEntityById(user?.ProfileID)?.Name);

            var userLanguage = GetLanguageSetting(user);

            // Notifies with the organisation subdomain, the user's email, a display name that
            // falls back to the username, and the stored language.
            Master.EventBus.Notify(new UserPasswordChangedEvent(
                (string) Master.Organisation.Subdomain.GetValueOrDefault((Subdomain) null),
                user.Email,
                string.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name,
                userLanguage?.Value
                ));

            // Clears failed login attempts once the new password has been saved.
            UserLoginAttemptContext.ResetLoginAttempts(Username.From(user.Username));
        }

        private void SetPasswordHash(IPasswordDetails user, string password)
        {
            // Every new hash uses CredentialScheme.Bcrypt12, whatever scheme the user had before.
            var (hashedPassword, salt) = new CredentialHasherFactory(Master.MasterSqlConnection).GetHasher(CredentialScheme.Bcrypt12).Hash(password);
            user.HashedPassword = hashedPassword;
            user.Salt = salt;
            // The scheme name is stored beside the hash and salt, so the scheme in use for each
            // user is recorded with its credentials.
            user.HashScheme = CredentialScheme.Bcrypt12.ToString();
        }
        
        internal void MapModelToEntity(IUserModel model, EFUser entity)
        {
            // Copies model properties onto the entity, with Group mapped to GroupName.
            entity.CopyProperties(model, modelToEntityPropertiesMap: ModelToEntityPropertiesMap);

            // Only a concrete User carries a language to store; other IUserModel implementations
            // leave the language setting untouched.
            if (model is User user)
            {
                AddLanguageSetting(entity, user.Language);
            }
        }

        internal void MapModelToEntity(IUserManagedSettings model, EFUser entity, IEnumerable<string> includeProperties = null)
        {
            // When includeProperties is given, only those properties are copied. The language is
            // always written from the settings.
            entity.CopyProperties(model, includeProperties, null, ModelToEntityPropertiesMap);
            AddLanguageSetting(entity, model.Language);
        }

        protected override void MapEntityToModel(EFUser entity, User model)
        {
            base.MapEntityToModel(entity, model);

            // IsAdministrator is derived from the profile's "Administration" setting and is false
            // when there is no profile or no such setting. SingleOrDefault throws if the profile
            // has two.
            model.IsAdministrator = entity.Profile?.ProfileSettings?.SingleOrDefault(ps => ps.Name == "Administration")?.Value ?? false;

            var userLanguage = GetLanguageSetting(entity);
            model.Language = userLanguage?.Value;
        }

        protected override void MapModelToEntity(User model, EFUser entity)
        {
            base.MapModelToEntity(model, entity);
            AddLanguageSetting(entity, model.Language);
        }

        /// <summary>
        /// Finds or creates the user's "Language" setting row and stores the value, even a null
        /// one. ModifiedOn is set only when the row is created.
        /// </summary>
        private static void AddLanguageSetting(EFUser entity, string language)
        {
            var languageSetting = GetLanguageSetting(entity);
            if (languageSetting == null)
            {
                languageSetting = new EFSetting
                {
                    Name = "Language",
                    ModifiedOn = DateTime.UtcNow
                };
                entity.Settings.Add(languageSetting);
            }
            languageSetting.Value = language;
        }

        private static EFSetting GetLanguageSetting(EFUser entity)
        {
            // SingleOrDefault throws if the user has more than one "Language" setting.
            return entity.Settings.SingleOrDefault(s => s.Name == "Language");
        }

        private static void PrepareModel(IUserIdentifier model)
        {
            model.Username = model.Username?.Trim();
        }

        private static void PrepareModel(IUserCommunication model)
        {
            model.Email = model.Email?.Trim();
        }

        private static void PrepareModel(IUserModel model)
        {
            // The casts choose the narrower overloads, so username and email are trimmed exactly
            // once each.
            PrepareModel((IUserIdentifier) model);
            PrepareModel((IUserCommunication) model);

            // Null group, team and territory become empty strings; existing values are kept as
            // they are.
            model.Group = model.Group ?? string.Empty;
            model.Team = model.Team ?? string.Empty;
            model.Territory = model.Territory ?? string.Empty;
        }

        /// <summary>
        /// Validates that the user has the expected licence type.
        /// </summary>
        /// <exception cref="NotValidException">User does not have expected Dorlavex licence.</exception>
        /// <param name="expectedLicenceType">The license type to validate against.</param>
        public void ValidateUserHasExpectedLicenceType(UserId userID, string expectedLicenceType)
        {
            // Entity or model is fine - I use a model because, A - it already has the property and B - so that we can cache it.
            var dorlavexTestUserModel = Master.Users.GetByID(userID.Value);

            // Ordinal comparison of the stored licence with the expected one.
            if (dorlavexTestUserModel.DorlavexLicence != expectedLicenceType)
            {
                throw new NotValidException(nameof(User), dorlavexTestUserModel.DorlavexLicence, TranslationKey.USER_DOES_NOT_HAVE_CORRECT_LICENCE_TYPE);
            }
        }

        private static void ValidateUserManagedSettings(IUserManagedSettings settings)
        {
            // Null and empty emails are both rejected.
            if (string.IsNullOrEmpty(settings.Email))
            {
                throw new NotValidException(nameof(User), settings.Email, TranslationKey.REQUIRED_PROPERTY);
            }
        }

        private bool IsValidDorlavexLicenseValue(string value)
        {
            // Exact, case-sensitive membership test against the five licence names.
            return ValidLicenses.Contains(value);
        }

        /// <summary>
        /// Avoids the need to maintain passwords when just using IUserModel's
        /// </summary>
        private void Validate(IUserModel model)
        {
            // Overload resolution sends User arguments to the other Validate; only callers holding
            // the interface type come through here.
            var user = new User();
            user.CopyProperties(model);
            Validate(user);
        }

        private void Validate(User model)
        {
            // Starts from the base model validation report and appends uniqueness and reference
            // checks before deciding whether to throw.
            var report = ValidateModel(model);

            // Username must be unique after trimming and lowercasing, ignoring the user's own row.
            // For example, " Bob" clashes with "bob".
            if (MasterEntities.EFUsers.Any(u => u.ID != model.ID && u.UserName_WithoutTrim.Trim().ToLower() == model.Username.Trim().ToLower()))
                report.Add(new Message(nameof(User.Username), TranslationKey.NOT_UNIQUE));

            // Display names must also be unique under the same trim-and-lowercase rule.
            if (MasterEntities.EFUsers.Any(u => u.ID != model.ID && u.Name.Trim().ToLower() == model.Name.Trim().ToLower()))
                report.Add(new Message(nameof(User.Name), TranslationKey.NOT_UNIQUE));

            // Email uniqueness is enforced always for external users. For other users it applies
            // only when the non-unique-email feature is off and an email is given, and the message
            // includes the clashing address.
            if ((HasExternalUserLicence(model) || (!Master.FeatureFlagRepository.Feature_NonUniqueEmail
                && !string.IsNullOrEmpty(model.Email))) && MasterEntities.EFUsers.Any(u => u.ID != model.ID && u.Email.ToLower() == model.Email))
                report.Add(new Message(nameof(User.Email), $"{TranslationKey.NOT_UNIQUE}:{model.Email}"));

            // a null reference is legitimate, it just means no override.
            if (model.ProfileID != null)
            {
                // A set profile must refer to an existing profile.
                if (!MasterEntities.Profiles.Any(profile => profile.ID == model.ProfileID))
                    report.Add(new Message(nameof(User.ProfileID), TranslationKey.INVALID_VALUE));
            }

            // A null licence passes; any other value must be one of the five valid licence names.
            if (model.DorlavexLicence != null && !IsValidDorlavexLicenseValue(model.DorlavexLicence))
            {
                report.Add(new Message(nameof(User.DorlavexLicence), TranslationKey.INVALID_VALUE));
            }

            if (report.Any())
            {
                // All collected messages are thrown together, keyed by the global identifier for
                // the model's ID.
                throw new NotValidException(new Report(nameof(User), GlobalIdentifierLookup.ToGlobalId<UserId>(model.ID), report));
            }
        }
    }
}
