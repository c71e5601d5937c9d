/*
 * Handles create, read, update, clone and delete of dashboards, plus their sharing with folders
 * and users and their external links. Each public entry point first runs one or more private
 * Authorise checks against the current requestor. The write paths then open a master database
 * transaction, stamp the modifier, validate, map the model onto the tracked entity, write audit
 * entries, save, apply folder and user sharing and commit. The same MasterEntities change tracker
 * is used throughout, and SaveChanges is called several times inside one transaction. The bulk
 * methods call the single-item method once per id and gather the failures into one
 * BulkOperationException.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts.DashboardHelper;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Loggers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Shared.App.Session;
using Shared.Models;
using Dorlavex.Master.Contexts.Users;
using Dashboard = Dorlavex.Master.Models.Dashboard;
using EFDashboard = Dorlavex.Master.Entities.Dashboard;
using EFUserDashboard = Dorlavex.Master.Entities.UserDashboard;
using Folder = Dorlavex.Master.Models.Folder;
using User = Dorlavex.Master.Models.User;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Entity lookups and mapping (GetEntityByID, FindEntityByID, Query, CreateModelFromEntity,
    /// MapModelToEntity) are inherited through EntityContext and are used by almost every method
    /// below.
    /// </summary>
    internal class DashboardContext : EntityContext<Dashboard, EFDashboard>, IInternalDashboardContext
    {
        /// <summary>
        /// Only stores the dependencies. The same masterEntities instance is handed to the base
        /// class and kept here, so lookups made by the base and saves made here go through one
        /// change tracker.
        /// </summary>
        internal DashboardContext(
            IMasterEntities masterEntities,
            ISystemSettingRepository systemSettingsRepository,
            IInternalLogAuditContext auditLogger,
            IBookmarkContext bookmarkContext,
            IMasterDbContextTransactionManager masterDbContextTransactionManager,
            IAuthorisationRequestor authorisationRequestor,
            IUnauthenticatedUserContext unauthenticatedUsers,
            IApplicationErrorLogger logErrorLogger,
            IMasterSqlConnectionCache masterSqlConnectionCache,
            IDateTimeProvider dateTimeProvider,
            IDashboardCloner dashboardCloner,
            IOrganisationProvider organisationProvider,
            IUserDashboardContext userDashboardContext)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
            SystemSettingsRepository = systemSettingsRepository;
            AuditLogger = auditLogger;
            BookmarkContext = bookmarkContext;
            MasterDbContextTransactionManager = masterDbContextTransactionManager;
            AuthorisationRequestor = authorisationRequestor;
            UnauthenticatedUsers = unauthenticatedUsers;
            LogErrorLogger = logErrorLogger;
            MasterSqlConnectionCache = masterSqlConnectionCache;
            DateTimeProvider = dateTimeProvider;
            DashboardCloner = dashboardCloner;
            OrganisationProvider = organisationProvider;
            UserDashboardContext = userDashboardContext;
        }

        private IMasterEntities MasterEntities { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IInternalLogAuditContext AuditLogger { get; }
        private IBookmarkContext BookmarkContext { get; }
        private IMasterDbContextTransactionManager MasterDbContextTransactionManager { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IUnauthenticatedUserContext UnauthenticatedUsers { get; }
        private IApplicationErrorLogger LogErrorLogger { get; }
        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
        private IOrganisationProvider OrganisationProvider { get; }
        /// <summary>
        /// Read through the provider on every access rather than cached, so each MasterLogger call
        /// uses whatever organisation the provider currently reports.
        /// </summary>
        private IOrganisation Organisation => OrganisationProvider.Organisation;
        private IDateTimeProvider DateTimeProvider { get; }
        private IDashboardCloner DashboardCloner { get; }
        private IUserDashboardContext UserDashboardContext { get; }

        #region Authorisation
        /// <summary>
        /// Uses Authorise and does not test a result, unlike the IsAuthorised checks elsewhere, so
        /// any refusal has to come from that call itself.
        /// </summary>
        public void AuthoriseAdministrativeRead()
        {
            AuthorisationRequestor.Authorise("Administration_Dashboards");
        }

        /// <summary>
        /// Passes when the requestor holds either Administration_Dashboards or
        /// Administration_Configuration. Only when both are missing is NotAuthorisedException
        /// thrown.
        /// </summary>
        private void AuthoriseAdministrativeRemoveExternalID()
        {
            if (!AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                if (!AuthorisationRequestor.IsAuthorised("Administration_Configuration"))
                {
                    throw new NotAuthorisedException();
                }
            }
        }

        private void AuthoriseCreate()
        {
            AuthorisationRequestor.Authorise("SaveDashboard");
        }

        /// <summary>
        /// Administrators pass without a lookup. Anyone else must be the recorded owner. A
        /// dashboard whose OwnerID is null can therefore be deleted only by an administrator.
        /// </summary>
        private void AuthoriseDelete(int id)
        {
            if (AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                return;
            }

            var currentDashboard = GetEntityByID(id);

            if (currentDashboard.OwnerID.HasValue && currentDashboard.OwnerID.Value == AuthorisationRequestor.ID)
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// There is no administrator bypass here. Access counts only through dashboards the
        /// requestor owns, dashboards shared with them directly through UserDashboards, or
        /// dashboards in a folder linked to them through UserFolders.
        /// </summary>
        private void AuthoriseRead(int dashboardID)
        {
            var user = UnauthenticatedUsers.GetEntityById(UserId.From(AuthorisationRequestor.ID));

            //get all the dashboards for this user
            var accessibleDashboards = user.Dashboards.Union(user.UserDashboards.Select(ud => ud.Dashboard));
            // Each Union is deferred, so nothing is combined until the Contains check below
            // enumerates the sequence. Duplicates across the routes collapse harmlessly.
            foreach (var userFolder in user.UserFolders.Select(uf => uf.Folder))
            {
                accessibleDashboards = accessibleDashboards.Union(userFolder.Dashboards);
            }

            //Make sure that this dashboard is accessible to this user
            if (!accessibleDashboards.Select(d => d.ID).Contains(dashboardID))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins. Unchanged or absent link data passes
        /// before the External_Links setting is even read, so saving ordinary edits still works
        /// when external links are switched off.
        /// </summary>
        private void AuthoriseSetExternalID(Dashboard model)
        {
            // Null when model.ID does not match a stored dashboard, as with the zero ID used for a
            // new one. The code treats that case as a creation.
            var currentModel = FindEntityByID(model.ID);
            if (currentModel == null && string.IsNullOrWhiteSpace(model.ExternalID))
            {
                //we are creating a new dashboard so there is nothing to see here
                //and there is no external id set
                return;
            }

            if (currentModel != null && currentModel.ExternalID == model.ExternalID && currentModel.ExternalIDExpiresOn == model.ExternalIDExpiresOn)
            {
                //the ExternalID has not been changed so is safe to save
                return;
            }

            // Reached only when a new dashboard carries an ExternalID, or when an existing one's
            // ExternalID or expiry differs from what is stored. Even administrators are stopped
            // here if the setting is off.
            if (!SystemSettingsRepository.External_Links)
            {
                throw new NotConfiguredException("EXTERNAL_LINKS_NOT_CONFIGURED");
            }

            if (AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                //if the user is an administrator for the dashboard then they can do anything
                return;
            }

            // For an existing dashboard the stored owner is compared, so an owner value sent in
            // the request does not count. For a new dashboard the requested owner is used, which
            // AuthoriseSetOwner has already limited.
            if (AuthorisationRequestor.IsAuthorised("ExternalLinks") && (currentModel != null ? currentModel.OwnerID : model.OwnerID) == AuthorisationRequestor.ID)
            {
                //if you have the right to manage external links
                //and you are the owner of the dashboard you can can also set external links
                return;
            }

            //if we find no reasons to allow setting the ExternalID return exception
            throw new NotAuthorisedException();
        }

        /// <summary>
        /// A null owner or the requestor's own ID always passes. Handing ownership to a different
        /// user needs Administration_Dashboards or ManageDashboards. Clearing the owner to null is
        /// not blocked by this check.
        /// </summary>
        private void AuthoriseSetOwner(Dashboard model)
        {
            // allow changing ownership back to self
            if (model.OwnerID.HasValue && model.OwnerID.Value != AuthorisationRequestor.ID)
            {
                // allow admins or users who can manage user dashboards to change ownership to another user
                if (!AuthorisationRequestor.IsAuthorised("Administration_Dashboards") && !AuthorisationRequestor.IsAuthorised("ManageDashboards"))
                {
                    //you can't set another user id to the OwnerID it's too powerful
                    throw new NotAuthorisedException();
                }
            }
        }

        /// <summary>
        /// Either ShareWithFolders or Administration_Dashboards is enough.
        /// </summary>
        private void AuthoriseShareWithFolders()
        {
            if (!AuthorisationRequestor.IsAuthorised("ShareWithFolders") && !AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// Either ShareWithUsers or Administration_Dashboards is enough.
        /// </summary>
        private void AuthoriseShareWithUsers()
        {
            if (!AuthorisationRequestor.IsAuthorised("ShareWithUsers") && !AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// Called only when the share list contains a user with ID 0. Holding both ExternalLinks
        /// and ShareWithUsers hits NotImplementedException first, even for an administrator.
        /// Otherwise only administrators pass.
        /// </summary>
        private void AuthoriseShareWithExternalUsers()
        {
            if (AuthorisationRequestor.IsAuthorised("ExternalLinks") && AuthorisationRequestor.IsAuthorised("ShareWithUsers"))
            {
                throw new NotImplementedException("Sharing with external users is not yet available");
            }

            if (AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Solution items are rejected before the administrator check, so nobody can update them
        /// here. A non-administrator must own the dashboard or hold ManageDashboards, and must also
        /// hold SaveDashboard.
        /// </summary>
        private void AuthoriseUpdate(int dashboardID)
        {
            var currentDashboard = GetEntityByID(dashboardID);
            //throw exception for solution items
            if (currentDashboard.Solution != null)
            {
                throw new NotValidException("Dashboard", dashboardID.ToString(), $"CANNOT_UPDATE_SOLUTION_ITEM:{"Dashboard"}:{currentDashboard.Name}");
            }

            if (AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                return;
            }

            if (currentDashboard.OwnerID != AuthorisationRequestor.ID && !AuthorisationRequestor.IsAuthorised("ManageDashboards"))
            {
                throw new NotAuthorisedException("NOT_DASHBOARD_OWNER");
            }

            // Example: a ManageDashboards user editing someone else's dashboard without
            // SaveDashboard passes the owner check but fails here with
            // NO_SAVE_DASHBOARD_PROFILE_SETTING.
            if (!AuthorisationRequestor.IsAuthorised("SaveDashboard"))
            {
                throw new NotAuthorisedException("NO_SAVE_DASHBOARD_PROFILE_SETTING");
            }
        }

        /// <summary>
        /// Same rules as AuthoriseUpdate but without the solution check, so the sharing of solution
        /// dashboards can still be changed.
        /// </summary>
        private void AuthoriseUpdateSharing(int dashboardID)
        {
            var currentDashboard = GetEntityByID(dashboardID);

            if (AuthorisationRequestor.IsAuthorised("Administration_Dashboards"))
            {
                return;
            }

            if (currentDashboard.OwnerID != AuthorisationRequestor.ID && !AuthorisationRequestor.IsAuthorised("ManageDashboards"))
            {
                throw new NotAuthorisedException("NOT_DASHBOARD_OWNER");
            }

            if (!AuthorisationRequestor.IsAuthorised("SaveDashboard"))
            {
                throw new NotAuthorisedException("NO_SAVE_DASHBOARD_PROFILE_SETTING");
            }
        }
        #endregion

        /// <summary>
        /// The caller only needs read access to the source. Create's own checks then require
        /// SaveDashboard and any owner or link rights for the copy. The new record and the cloned
        /// content are committed together.
        /// </summary>
        public void Clone(int originalDashboardID, Dashboard model)
        {
            AuthoriseRead(originalDashboardID);

            MasterDbContextTransactionManager.StartMasterDbContextTransaction();

            // The source is loaded before Create runs, so it is the stored version that gets
            // copied.
            var sourceDashboard = MasterEntities.Dashboards.Find(originalDashboardID);

            // Forcing ID 0 makes Create insert a new row and makes AuthoriseSetExternalID treat
            // the copy as new, whatever ID the caller sent.
            model.ID = 0;
            Create(model);

            // Create has written the generated ID back into model.ID, so this fetches the freshly
            // inserted row as the clone target.
            var destDashboard = FindEntityByID(model.ID);

            DashboardCloner.CloneTo(sourceDashboard, destDashboard);

            // Saves the content copied by DashboardCloner, which Create's own SaveChanges ran too
            // early to include.
            MasterEntities.SaveChanges();

            MasterDbContextTransactionManager.CommitMasterDbContextTransaction();
        }

        /// <summary>
        /// Authorisation runs before the transaction opens, so a refusal leaves nothing to roll
        /// back. The row is saved before sharing is applied because the sharing methods look the
        /// dashboard up by its ID.
        /// </summary>
        public void Create(Dashboard model)
        {
            AuthoriseCreate();

            AuthoriseSetOwner(model);
            AuthoriseSetExternalID(model);

            MasterDbContextTransactionManager.StartMasterDbContextTransaction();

            // Set on the model before Validate and MapModelToEntity, so any modifier fields the
            // caller sent are replaced with the current requestor and UTC time.
            model.ModifiedByID = AuthorisationRequestor.ID;
            model.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

            Validate(model);

            var dashboard = new EFDashboard();
            MapModelToEntity(model, dashboard);

            MasterEntities.Dashboards.Add(dashboard);

            // Old values are logged as null because a new dashboard had no previous link or
            // expiry.
            if (!string.IsNullOrEmpty(dashboard.ExternalID))
            {
                AuditLogger.LogDashboardUpdate(dashboard, "ExternalID", null, dashboard.ExternalID, AuthorisationRequestor);
            }
            if (dashboard.ExternalIDExpiresOn.HasValue)
            {
                AuditLogger.LogExternalIDExpiresOnUpdated(dashboard, null, dashboard.ExternalIDExpiresOn, AuthorisationRequestor);
            }

            MasterEntities.SaveChanges();

            // Copies the ID produced by SaveChanges back to the caller's model. The sharing calls
            // below and callers such as Clone rely on it.
            model.ID = dashboard.ID;

            //Update sharing for the new dashboard
            if (model.SharedFolders != null) { SetSharedFolders(model.ID, model.SharedFolders); }
            if (model.SharedUsers != null) { SetSharedUsers(model.ID, model.SharedUsers); }

            MasterDbContextTransactionManager.CommitMasterDbContextTransaction();
            // Called after the commit with the deleted flag false, so it records the final saved
            // state.
            MasterLogger.LogDashboards(model, Organisation.ID, false);
        }

        public void Delete(int id)
        {
            AuthoriseDelete(id);

            var currentModel = this.GetEntityByID(id);

            // Dashboards that belong to a solution are refused here with a validation report.
            // DeleteForSolution itself does not make this check.
            if (currentModel.SolutionID != null)
            {
                var message = new List<Message>
                {
                    new Message($"CANNOT_DELETE_SOLUTION_ITEM:{"Dashboard"}:{currentModel.Name}")
                };
                throw new NotValidException(new Report("Dashboard", id.ToString(), message));
            }

            DeleteForSolution(currentModel, true);
        }

        /// <summary>
        /// Each id is deleted on its own, and every successful Delete has already saved, so earlier
        /// successes stay even when later ids fail. Example: five ids with two failures throw one
        /// BulkOperationException with PassCount 3 and FailCount 2. If all succeed, nothing is
        /// thrown.
        /// </summary>
        public void Delete(List<int> ids)
        {
            var result = new BulkOperationException();
            int passCount = 0, failCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    Delete(id);
                    passCount++;
                }
                catch (Exception e)
                {
                    // SharedException types are expected outcomes such as refusals or validation
                    // errors, so only other exceptions go to the application error log.
                    if (!(e is SharedException))
                    {
                        LogErrorLogger.LogException(e, "EXCEPTION");
                    }
                    // GetEntityIdentifier falls back to the numeric id when the dashboard cannot
                    // be found, so a report entry can still be produced for a bad id.
                    result.Add(e, nameof(Dashboard), id.ToString(), GetEntityIdentifier(id));
                    failCount++;
                }
            }

            result.PassCount = passCount;
            result.FailCount = failCount;
            // only throw exceptions if there are reports
            if (result.Reports.Any())
            {
                throw result;
            }
        }

        /// <summary>
        /// Uses a default-constructed PageRequest, so that type's paging defaults decide how many
        /// results this overload returns.
        /// </summary>
        public IEnumerable<Dashboard> GetAll(string search = null, int folderID = 0, int ownerID = 0, bool includeSharedFolders = false, bool includeSharedUsers = false)
        {
            var request = new PageRequest();
            var response = GetAll(request, search, folderID, ownerID, includeSharedFolders, includeSharedUsers);
            return response.Results;
        }

        /// <summary>
        /// Requires administrative read rights. Every filter is optional, a zero folderID or
        /// ownerID means no filter, and active filters combine with AND. Search matches the name or
        /// the description case-insensitively by lower-casing both sides.
        /// </summary>
        public PageResponse<Dashboard> GetAll(PageRequest request, string search = null, int folderID = 0, int ownerID = 0, bool includeSharedFolders = false, bool includeSharedUsers = false)
        {
            AuthoriseAdministrativeRead();
            IQueryable<EFDashboard> query = MasterEntities.Dashboards;
            if (!string.IsNullOrWhiteSpace(search))
            {
                var lowerSearch = search.ToLower();
                query = query.Where(d => d.Name.ToLower().Contains(lowerSearch) || d.Description.ToLower().Contains(lowerSearch));
            }
            if (folderID != 0)
            {
                query = query.Where(d => d.Folders.Any(f => f.ID == folderID));
            }
            if (ownerID != 0)
            {
                query = query.Where(d => d.OwnerID.HasValue && d.OwnerID.Value == ownerID);
            }

            // Query applies the page request to the filtered query and reports totalRecords
            // through its out parameter. ToList then loads the page.
            var efEntities = Query(out var totalRecords,query, request).ToList();
            // Select is lazy, so the per-dashboard shared-folder and shared-user lookups run each
            // time the results are enumerated, not here.
            var dashboards = CreateModelsFromEntities(efEntities).Select(model =>
            {
                if (includeSharedFolders)
                {
                    model.SharedFolders = GetSharedFolders(model.ID);
                }
                if (includeSharedUsers)
                {
                    model.SharedUsers = GetSharedUsers(model.ID);
                }
                return model;
            });

            return new PageResponse<Dashboard>(dashboards, totalRecords);
        }

        /// <summary>
        /// Both sharing lists are loaded by default. Each one costs an extra lookup per call, so
        /// pass false to skip what is not needed.
        /// </summary>
        public Dashboard GetByID(int id, bool includeSharedUsers = true, bool includeSharedFolders = true)
        {
            var entity = GetEntityByID(id);
            var model = CreateModelFromEntity(entity);
            if (includeSharedFolders)
            {
                model.SharedFolders = GetSharedFolders(id);
            }
            if (includeSharedUsers)
            {
                model.SharedUsers = GetSharedUsers(id);
            }

            return model;
        }

        /// <summary>
        /// Purging a user removes only their dashboards that are not shared with users, not in any
        /// folder and not part of a solution. Everything else they own is left in place.
        /// </summary>
        void IUserPurgeable.PurgeForUser(EFUser user)
        {
            DeleteAllPurePersonalDashboardsForUser(user);
        }

        /// <summary>
        /// Both link fields are cleared and the old values audited even when they were already
        /// null. Unlike the write methods above, no transaction is opened here. The MasterLogger
        /// entry is written before SaveChanges, so it is recorded even if the save then fails.
        /// </summary>
        public void RemoveExternalLink(int id)
        {
            AuthoriseAdministrativeRemoveExternalID();

            var currentDashboard = GetEntityByID(id);
            var oldExternalID = currentDashboard.ExternalID;
            var oldExternalIDExpiresOn = currentDashboard.ExternalIDExpiresOn;

            currentDashboard.ExternalID = null;
            currentDashboard.ExternalIDExpiresOn = null;

            AuditLogger.LogDashboardUpdate(currentDashboard, "ExternalID", oldExternalID, null, AuthorisationRequestor);
            AuditLogger.LogExternalIDExpiresOnUpdated(currentDashboard, oldExternalIDExpiresOn, null, AuthorisationRequestor);

            MasterLogger.LogDashboards(CreateModelFromEntity(currentDashboard), Organisation.ID, false);

            MasterEntities.SaveChanges();
        }

        public void RemoveExternalLinks(List<int> ids = null)
        {
            // A null list means every dashboard in the table, and each one is re-authorised and
            // saved separately through RemoveExternalLink.
            ids ??= MasterEntities.Dashboards.Select(d => d.ID).ToList();

            var result = new BulkOperationException();
            int passCount = 0, failCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    RemoveExternalLink(id);
                    passCount++;
                }
                catch (Exception e)
                {
                    if (!(e is SharedException))
                    {
                        LogErrorLogger.LogException(e, "EXCEPTION");
                    }
                    result.Add(e, nameof(Dashboard), id.ToString(), GetEntityIdentifier(id));
                    failCount++;
                }
            }

            result.PassCount = passCount;
            result.FailCount = failCount;
            // only throw exceptions if there are reports
            if (result.Reports.Any())
            {
                throw result;
            }
        }

        /// <summary>
        /// No authorisation is run here. Only dashboards whose ExternalID is non-null are touched,
        /// so a dashboard with only an expiry date keeps it. Audit entries capture the old values
        /// before the fields are cleared, and a single SaveChanges at the end stores every change.
        /// </summary>
        void IDashboardContextWithoutAuth.RemoveExternalLinks(IEnumerable<Dashboard> dashboards)
        {
            foreach (var modelDashboard in dashboards)
            {
                var entityDashboard = GetEntityByID(modelDashboard.ID);
                if (entityDashboard.ExternalID != null)
                {
                    var oldExternalID = entityDashboard.ExternalID;
                    var oldExternalIDExpiresOn = entityDashboard.ExternalIDExpiresOn;

                    AuditLogger.LogDashboardUpdate(entityDashboard, "ExternalID", oldExternalID, null, AuthorisationRequestor);
                    AuditLogger.LogExternalIDExpiresOnUpdated(entityDashboard, oldExternalIDExpiresOn, null, AuthorisationRequestor);

                    entityDashboard.ExternalID = null;
                    entityDashboard.ExternalIDExpiresOn = null;
                    MasterLogger.LogDashboards(CreateModelFromEntity(entityDashboard), Organisation.ID, false);
                }
            }

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Transfers only the "modified by" stamps. Each dashboard last changed by fromUser is
        /// reassigned to toUser and dated now.
        /// </summary>
        void IUserTransferrable.Transfer(EFUser fromUser, EFUser toUser)
        {
            TransferModifiedOn(fromUser, toUser);
        }

        /// <summary>
        /// Follows the same sequence as Create, but loads the existing entity and keeps its link
        /// values before mapping, so the audit can compare the old and new values.
        /// </summary>
        public void Update(Dashboard model)
        {
            AuthoriseUpdate(model.ID);
            AuthoriseSetOwner(model);
            AuthoriseSetExternalID(model);

            MasterDbContextTransactionManager.StartMasterDbContextTransaction();

            model.ModifiedByID = AuthorisationRequestor.ID;
            model.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

            Validate(model);

            var dashboard = GetEntityByID(model.ID);

            var currentExternalID = dashboard.ExternalID;
            var currentExternalIDExpiresOn = dashboard.ExternalIDExpiresOn;

            MapModelToEntity(model, dashboard);

            // Logs only when the values differ and at least one is non-empty. Example: null to
            // "abc" is logged, but null to an empty string is not.
            if ((!string.IsNullOrEmpty(currentExternalID) || !string.IsNullOrEmpty(dashboard.ExternalID))
                && currentExternalID != dashboard.ExternalID)
            {
                AuditLogger.LogDashboardUpdate(dashboard, "ExternalID", currentExternalID, dashboard.ExternalID, AuthorisationRequestor);
            }

            // Nullable comparison: a change from null to a date, from a date to null, or between
            // two dates is logged.
            if (currentExternalIDExpiresOn != dashboard.ExternalIDExpiresOn)
            {
                AuditLogger.LogExternalIDExpiresOnUpdated(dashboard, currentExternalIDExpiresOn, dashboard.ExternalIDExpiresOn, AuthorisationRequestor);
            }

            MasterEntities.SaveChanges();

            model.ID = dashboard.ID;

            //Update sharing for the dashboard
            if (model.SharedFolders != null) { SetSharedFolders(model.ID, model.SharedFolders); }
            if (model.SharedUsers != null) { SetSharedUsers(model.ID, model.SharedUsers); }

            MasterDbContextTransactionManager.CommitMasterDbContextTransaction();

            MasterLogger.LogDashboards(model, Organisation.ID, false);
        }

        /// <summary>
        /// Changes only the external link and the sharing. Owner rights are not checked because the
        /// owner field from the model is never applied here.
        /// </summary>
        public void UpdateSharing(Dashboard model)
        {
            AuthoriseUpdateSharing(model.ID);
            AuthoriseSetExternalID(model);

            MasterDbContextTransactionManager.StartMasterDbContextTransaction();

            var dashboard = GetEntityByID(model.ID);

            // When neither link field differs, validation and the link save are skipped entirely
            // and only sharing is applied.
            if (model.ExternalID != dashboard.ExternalID || model.ExternalIDExpiresOn != dashboard.ExternalIDExpiresOn)
            {
                // Validation runs on the stored dashboard with just the two link fields replaced,
                // so any other fields in the incoming model are ignored.
                var validationModel = CreateModelFromEntity(dashboard);
                validationModel.ExternalID = model.ExternalID;
                validationModel.ExternalIDExpiresOn = model.ExternalIDExpiresOn;
                Validate(validationModel);

                var oldExternalID = dashboard.ExternalID;
                var oldExternalIDExpiresOn = dashboard.ExternalIDExpiresOn;

                dashboard.ExternalID = model.ExternalID;
                dashboard.ExternalIDExpiresOn = model.ExternalIDExpiresOn;
                dashboard.ModifiedByID = AuthorisationRequestor.ID;
                dashboard.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

                if (model.ExternalID != oldExternalID)
                {
                    AuditLogger.LogDashboardUpdate(dashboard, "ExternalID", oldExternalID, dashboard.ExternalID, AuthorisationRequestor);
                }
                if (model.ExternalIDExpiresOn != oldExternalIDExpiresOn)
                {
                    AuditLogger.LogExternalIDExpiresOnUpdated(dashboard, oldExternalIDExpiresOn, dashboard.ExternalIDExpiresOn, AuthorisationRequestor);
                }

                MasterEntities.SaveChanges();
            }

            //Update sharing for the dashboard
            if (model.SharedFolders != null) { SetSharedFolders(model.ID, model.SharedFolders); }
            if (model.SharedUsers != null) { SetSharedUsers(model.ID, model.SharedUsers); }

            MasterDbContextTransactionManager.CommitMasterDbContextTransaction();
        }

        /// <summary>
        /// Runs no authorisation or solution check of its own. Callers such as Delete and the user
        /// purge make those decisions first. Audit logging happens only when withAudit is true.
        /// </summary>
        public void DeleteForSolution(EFDashboard dashboard, bool withAudit = false)
        {
            //Audit log the deletion
            if (withAudit)
            {
                AuditLogger.LogDashboardDeleted(AuthorisationRequestor, dashboard);
            }
            
            // The log model is built before removal, while the entity still holds its values.
            var logModel = CreateModelFromEntity(dashboard);

            //Delete
            MasterEntities.Dashboards.Remove(dashboard);
            // Removes every bookmark that points at this dashboard, so none are left dangling
            // after the delete.
            BookmarkContext.CleanupBookmarksForEntity(nameof(Dashboard), dashboard.ID.ToString());

            MasterLogger.LogDashboards(logModel, Organisation.ID, true);

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Returns a deferred query, so callers can keep filtering before anything is run against
        /// the database.
        /// </summary>
        public IQueryable<EFDashboard> GetAllDashboardsOwnedBy(UserId userID)
        {
            return MasterEntities.Dashboards.Where(d => d.OwnerID == userID.Value);
        }

        private void DeleteAllPurePersonalDashboardsForUser(EFUser userEntity)
        {
            // ToList takes a snapshot first, so the deletions below do not change the sequence
            // being iterated.
            var dashboards = userEntity.Dashboards.Where(dashboard =>
                dashboard.UserDashboards.Count == 0 &&
                dashboard.Folders.Count == 0 &&
                dashboard.Solution == null).ToList();

            foreach (EFDashboard dashboard in dashboards)
            {
                DeleteForSolution(dashboard, true);
            }
        }

        private void TransferModifiedOn(EFUser fromUser, EFUser toUser)
        {
            // Every dashboard last modified by fromUser gets a fresh UTC timestamp as well as the
            // new modifier. All of them are saved together once the loop finishes.
            var modifyingDashboards = MasterEntities.Dashboards.Where(dashboard => dashboard.ModifiedByID == fromUser.ID);
            foreach (var dashboard in modifyingDashboards)
            {
                dashboard.ModifiedByID = toUser.ID;
                dashboard.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

                MasterLogger.LogDashboards(CreateModelFromEntity(dashboard), Organisation.ID, false);
            }

            MasterEntities.SaveChanges();
        }

        private IEnumerable<Folder> GetSharedFolders(int dashboardID)
        {
            var dashboard = GetEntityByID(dashboardID);

            // Returns lightweight folders that carry only ID and Name, projected lazily from the
            // dashboard's Folders collection.
            return dashboard.Folders.Select(folder => new Folder
            {
                ID = folder.ID,
                Name = folder.Name
            });
        }

        private IEnumerable<User> GetSharedUsers(int dashboardID)
        {
            var userDashboards = UserDashboardContext.GetByDashboardID(dashboardID, true);
            return userDashboards.Select(ud => ud.User);
        }

        /// <summary>
        /// Returns the latest LastOpened value per dashboard ID from LogRecent, taken across all
        /// users. Dashboards that were never opened have no entry in the dictionary.
        /// </summary>
        public Dictionary<int, DateTime> GetLastOpenedDateForDashboard()
        {
            const string query = @"select [EntityID], MAX([LastOpened]) as LastOpened
                            from [dbo].[LogRecent]
                            where [EntityType] = 'Dashboard'
                            group by [EntityID]";
            var result = MasterSqlConnectionCache.WrappedSqlConnection.DataTable(query);
            return result.ToDictionary<int, DateTime>("EntityID", "LastOpened");
        }

        /// <summary>
        /// Prefers the dashboard's name for bulk error reports. FindEntityByID returns null for a
        /// missing row, and the numeric id is then used instead.
        /// </summary>
        private string GetEntityIdentifier(int id)
        {
            var entity = FindEntityByID(id);
            if (entity != null)
            {
                return entity.Name;
            }

            return id.ToString();
        }

        /// <summary>
        /// Brings the folder links in line with the requested list. Example: existing folders {1,2}
        /// and a request for {2,3} remove 1 and add 3. No audit entry is written for folder
        /// changes.
        /// </summary>
        public void SetSharedFolders(int dashboardID, IEnumerable<Folder> sharedFolders)
        {
            AuthoriseShareWithFolders();

            var dashboard = GetEntityByID(dashboardID);
            var existingFolders = dashboard.Folders.ToList();

            var folderIDs = sharedFolders.Select(folder => folder.ID);

            //remove the old folders that are no longer bookmarked
            foreach (var oldFolder in existingFolders.Where(f => !folderIDs.Contains(f.ID)))
            {
                dashboard.Folders.Remove(oldFolder);
            }

            //add in the new folders that are now bookmarked
            foreach (int id in folderIDs.Where(id => !existingFolders.Select(f => f.ID).Contains(id)))
            {
                dashboard.Folders.Add(MasterEntities.Folders.Find(id));
            }

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Users with ID 0 are treated as external. They trigger an extra permission check but are
        /// filtered out of userIDs and never stored as links.
        /// </summary>
        public void SetSharedUsers(int dashboardID, IEnumerable<User> sharedUsers)
        {
            AuthoriseShareWithUsers();
            if (sharedUsers.Where(user => user.ID == 0).Any())
            {
                AuthoriseShareWithExternalUsers();
            }

            // Despite the name, this collects the UserIDs of users who lost access, which are
            // passed to the bookmark cleanup.
            List<int> revokedDashboardIDs = new List<int>();

            var dashboard = GetEntityByID(dashboardID);
            // The immutable snapshot lets links be removed inside the loop safely. It also keeps
            // the state before the change for the audit entry.
            var existingUserDashboards = dashboard.UserDashboards.ToImmutableList();
            var userIDs = sharedUsers.Where(user => user.ID != 0).Select(user => user.ID);

            //remove the old userDashboards that are no longer shared with that user
            foreach (var oldUserDashboard in existingUserDashboards.Where(ud => !userIDs.Contains(ud.UserID)))
            {
                dashboard.UserDashboards.Remove(oldUserDashboard);

                //bookmarks of users other than the dashboard owner who lost access should be deleted
                if (oldUserDashboard.UserID != dashboard.OwnerID)
                {
                    revokedDashboardIDs.Add(oldUserDashboard.UserID);
                }
            }

            if (revokedDashboardIDs.Any())
            {
                BookmarkContext.CleanupBookmarksForEntityAndUsers(nameof(Dashboard), dashboard.ID.ToString(), revokedDashboardIDs);
            }

            //add in the new users that are now shared
            foreach (int id in userIDs.Where(id => !existingUserDashboards.Select(ud => ud.UserID).Contains(id)))
            {
                dashboard.UserDashboards.Add(new EFUserDashboard
                {
                    UserID = id,
                    IsNew = true
                });
            }

            // Returns without auditing or saving when nobody was revoked and none of the requested
            // users ended up linked. Adding a user would create a link, so in that case nothing
            // has changed. Example: an empty request against a dashboard with no shares returns
            // here.
            if (!revokedDashboardIDs.Any() && !dashboard.UserDashboards.Select(u => u.UserID).Intersect(sharedUsers.Select(x => x.ID)).Any())
            {
                return;
            }

            // Records the comma-separated user IDs linked before and after the change.
            AuditLogger.LogDashboardUpdate(dashboard, "UserDashboards",
                string.Join(",", existingUserDashboards.Select(x => x.UserID)),
                string.Join(",", dashboard.UserDashboards.Select(x => x.UserID))
            );

            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Returns false as soon as any listed folder holds a different dashboard with exactly the
        /// same name. IDs of folders that cannot be found are skipped.
        /// </summary>
        public bool CheckUniqueNameInFolders(Dashboard model, IEnumerable<int> folderIDs)
        {
            foreach (var folderID in folderIDs)
            {
                var folder = MasterEntities.Folders.Find(folderID);
                if (folder?.Dashboards.Any(d => d.ID != model.ID && d.Name == model.Name) == true)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Wraps CheckUniqueNameInFolders and throws NOT_UNIQUE on Name when a clash exists.
        /// </summary>
        public void ValidateUniqueNameInFolders(Dashboard model, IEnumerable<int> folderIDs)
        {
            if (!CheckUniqueNameInFolders(model, folderIDs))
            {
                throw new NotValidException(nameof(Dashboard.Name), null, "NOT_UNIQUE");
            }
        }

        /// <summary>
        /// Collects every failure before throwing, so the caller gets one report listing every
        /// problem. The name must be unique among dashboards with the same owner, ignoring the
        /// dashboard itself.
        /// </summary>
        private void Validate(Dashboard model)
        {
            var messages = new List<Message>();

            messages.AddRange(ValidateModel(model));
            if (MasterEntities.Dashboards.Any(d => d.ID != model.ID && d.OwnerID == model.OwnerID && d.Name == model.Name))
            {
                messages.Add(new Message(nameof(Dashboard.Name), "NOT_UNIQUE"));
            }

            if (model.SharedFolders != null)
            {
                if (!CheckUniqueNameInFolders(model, model.SharedFolders.Select(folder => folder.ID)))
                {
                    messages.Add(new Message(nameof(Dashboard.Name), "NOT_UNIQUE_IN_FOLDER"));
                }
            }

            if (!string.IsNullOrWhiteSpace(model.ExternalID))
            {
                if (!model.OwnerID.HasValue)
                {
                    messages.Add(new Message(nameof(Dashboard.ExternalID), "CANNOT_SET_EXTERNALID_IF_NO_OWNER"));
                }
            }

            if (!string.IsNullOrWhiteSpace(model.ExternalID))
            {
                // existing model that may have its owner changed
                if (MasterEntities.Dashboards.Any(d => d.ID == model.ID && d.OwnerID != model.OwnerID && d.ExternalID != null && d.ExternalID.ToLower() == model.ExternalID.ToLower()))
                {
                    messages.Add(new Message(nameof(Dashboard.ExternalID), "EXTERNALID_MUST_CHANGE_IF_OWNERID_CHANGES"));
                }
            }

            if (!string.IsNullOrWhiteSpace(model.ExternalID))
            {
                // External IDs must be unique across all other dashboards, ignoring case.
                if (MasterEntities.Dashboards.Any(d => d.ID != model.ID && d.ExternalID != null && d.ExternalID.ToLower() == model.ExternalID.ToLower()))
                {
                    messages.Add(new Message(nameof(Dashboard.ExternalID), "NOT_UNIQUE"));
                }
            }

            // Throws only when at least one message was collected. Otherwise the model is valid
            // and the caller continues.
            if (messages.Any())
            {
                var report = new Report(nameof(Dashboard), model.ID.ToString(), messages);
                throw new NotValidException(report);
            }
        }
    }
}
