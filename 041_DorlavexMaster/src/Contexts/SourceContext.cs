/*
 * Manages sync sources in the master store: it creates, validates, updates and deletes source
 * records together with their items, owners, processing tasks and upload sessions, and audits and
 * logs each change. It also drives a source's sync lifecycle. Starting a sync first cancels any
 * leftover syncing state, then hands off to injected command handlers for start, processing, end
 * and fail, while cancellation is done here directly on source logs, items and item logs. Read
 * methods page sources (filtered by ownership for non-super users), derive item and part counters
 * from a sync's logs, and report on the last finished sync. Sync config files and client log files
 * are handled only when the storage provider setting is "S3".
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using NLog;
using Dorlavex.Branding;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Abstractions.SyncScript;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Contexts.SourceLog;
using Dorlavex.Master.Contexts.SourceLog.Storage;
using Dorlavex.Master.Contexts.SyncSource;
using Dorlavex.Master.Contexts.SyncSource.SetOwners;
using Dorlavex.Master.Contexts.SyncSource.Storage;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Loggers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Repositories;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Source;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Events;
using Dorlavex.Sync.Server.Services;
using Dorlavex.Sync.Server.Source.SyncEnd;
using Dorlavex.Sync.Server.Source.SyncFail;
using Dorlavex.Sync.Server.Source.SyncStart;
using Shared.App.Session;
using Shared.CQS;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Sql.Connection;
using Shared.Validation;
using Stream = System.IO.Stream;
using static Dorlavex.Constants.Sync.Constants;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// The entity lookups, model creation and page query factory used below are not defined here
    /// and are reached through MasterEntityContext. The class is also reachable as IUserPurgeable,
    /// so user purging runs the ownership clean-up below.
    /// </summary>
    public class SourceContext :
        MasterEntityContext<SourceDto, EFSource>, IUserPurgeable, ISourceContext
    {
        /// <summary>
        /// The base context is given master.SyncEntities, so inherited lookups and page queries run
        /// against the sync entity set, while audit entries are written to the separate
        /// MasterEntities context.
        /// </summary>
        internal SourceContext(
            MasterContext master,
            IMasterEntities masterEntities,
            IAuthorisationRequestor authorisationUser,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            ISourceStorageFactory sourceStorageFactory,
            ISyncLogStorageFactory syncLogStorageFactory,
            IInternalLogAuditContext auditLogger,
            ISyncLogEntryContext syncLogEntryContext,
            ISystemSettingRepository systemSettingsRepository,
            IOrganisationProvider organisationProvider,
            ICommandHandler<ProcessSourceCommand> processSourceHandler,
            ICommandHandler<SourceSyncStartCommand> syncStartHandler,
            ICommandHandler<SyncEndCommand> syncEndHandler,
            ICommandHandler<SyncFailCommand> syncFailHandler,
            ISyncEntities syncEntities,
            IProjectValidator projectValidator,
            ISessionLogCache<EFSourceLog> sourceLogCache,
            ISyncLogKeyGenerator syncLogKeyGenerator,
            IBrandProvider brandProvider,
            ISolutionsRepository solutionsRepository,
            IInterimSourceRepository interimSourceRepository)
            : base(master, master.SyncEntities, authorisationUser)
        {
            this.DatabaseBuildFlagManager = databaseBuildFlagManager;
            this.MasterEntities = masterEntities;
            // Builds the set-owners pipeline only on first use. The validator (checking owners
            // against MasterEntities.EFUsers) is the outermost layer, so a rejected command never
            // reaches the unit-of-work wrapper or SetOwnersHandler, which acts on
            // Master.SyncEntities.EFSources.
            this.LazySetOwnersForSourceCommandHandler =
               new Lazy<ICommandHandler<SetOwnersCommand>>(() =>
                new SetOwnersCommandValidationDecorator(
                    new CommandUnitOfWorkDecorator<SetOwnersCommand, ISyncEntities>(
                        Master.SyncEntities,
                        new SetOwnersHandler(
                            Master.SyncEntities.EFSources)),
                    new SetOwnersCommandValidator(MasterEntities.EFUsers)));
            // Storage objects come from their factories only when a method first reads
            // SourceStorage or SyncLogStorage, so contexts that never touch S3 files never call
            // Create.
            this.LazySourceStorage = new Lazy<ISourceStorage>(sourceStorageFactory.Create);
            this.LazySyncLogStorage = new Lazy<ISyncLogStorage>(syncLogStorageFactory.Create);
            this.AuditLogger = auditLogger;
            this.SyncLogEntries = syncLogEntryContext;
            this.SystemSettingsRepository = systemSettingsRepository;
            this.OrganisationProvider = organisationProvider;
            this.ProcessSourceHandler = processSourceHandler;
            this.SyncStartHandler = syncStartHandler;
            this.SyncEndHandler = syncEndHandler;
            this.SyncFailHandler = syncFailHandler;
            this.SyncEntities = syncEntities;
            this.ProjectValidator = projectValidator;
            this.SourceLogCache = sourceLogCache;
            this.SyncLogKeyGenerator = syncLogKeyGenerator;
            this._brandProvider = brandProvider;
            this.SolutionsRepository = solutionsRepository;
            this.InterimSourceRepository = interimSourceRepository;
        }

        /// <summary>
        /// Reading this property forces the Lazy above, building the decorated handler once per
        /// context instance.
        /// </summary>
        private ICommandHandler<SetOwnersCommand> SetOwnersForSourceCommandHandler => this.LazySetOwnersForSourceCommandHandler.Value;
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IOrganisationProvider OrganisationProvider { get; }
        private ICommandHandler<ProcessSourceCommand> ProcessSourceHandler { get; }
        private ICommandHandler<SourceSyncStartCommand> SyncStartHandler { get; }
        private ICommandHandler<SyncEndCommand> SyncEndHandler { get; }
        private ICommandHandler<SyncFailCommand> SyncFailHandler { get; }
        private IInternalLogAuditContext AuditLogger { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private ISourceStorage SourceStorage => LazySourceStorage.Value;
        private Lazy<ISourceStorage> LazySourceStorage { get; }
        private ISyncLogStorage SyncLogStorage => LazySyncLogStorage.Value;
        private Lazy<ISyncLogStorage> LazySyncLogStorage { get; }
        private ISyncLogEntryContext SyncLogEntries { get; }
        private IMasterEntities MasterEntities { get; }
        private Lazy<ICommandHandler<SetOwnersCommand>> LazySetOwnersForSourceCommandHandler { get; }
        private ISyncEntities SyncEntities { get;  }
        private IProjectValidator ProjectValidator { get;  }
        private ISessionLogCache<EFSourceLog> SourceLogCache { get;  }
        private ISyncLogKeyGenerator SyncLogKeyGenerator { get;  }
        private ISolutionsRepository SolutionsRepository { get;  }
        private IInterimSourceRepository InterimSourceRepository { get;  }
        /// <summary>
        /// Removes the user's ownership from every source they own. A source still owned by someone
        /// else keeps everything. An ownerless source whose items feed a designed database keeps
        /// only those items. An ownerless source with none is deleted. Example: source with items
        /// 1, 2 and 3, owned only by this user, where some database uses item 2: items 1 and 3 are
        /// deleted and the source stays with no owners.
        /// </summary>
        public void CleanUpSourcesOfRemovedUser(int userID)
        {
            // Starts from the user's SourceOwners rows and projects to their sources,
            // eager-loading Items and SourceOwners so the loop can inspect and edit both
            // collections.
            var sourcesOwnedByUser = this.Master.SyncEntities.SourceOwners
                .Where(so => so.OwnerID == userID) // Source(s) owned by the user referenced
                .Select(so => so.Source)
                .Include(s => s.Items)
                .Include(s => s.SourceOwners)
                .ToList();

            if (sourcesOwnedByUser.Any())
            {
                // Collect the items used by the design of any database
                var usedItemIDs = new HashSet<int>();
                // Used item IDs are pooled across all databases, so an item needed by any single
                // designed database is kept. ToList loads every database before iterating.
                foreach (var database in MasterEntities.EFDatabases.ToList())
                {
                    if (database.IsDesigned)
                    {
                        // Only designed databases have a project worth reading; the latest
                        // version's project JSON is parsed to list the sync items it references.
                        var project = JsonConvert.DeserializeObject<Project>(database.LatestVersion.Project);
                        foreach (var itemID in project.SyncItemIDsInUse())
                        {
                            usedItemIDs.Add(itemID);
                        }
                    }
                }

                foreach (var source in sourcesOwnedByUser)
                {
                    // Single expects exactly one ownership row for this user on the source, which
                    // holds because the source was found through that row; a second matching row
                    // would throw.
                    var ownerToRemove = source.SourceOwners
                       .Single(so => so.OwnerID == userID);

                    source.SourceOwners.Remove(ownerToRemove);

                    // Removing the row first means this check sees only the remaining owners.
                    if (source.SourceOwners.Any()) continue; //Someone else still owns this source, move on

                    if (source.Items.Any(i => usedItemIDs.Contains(i.ID)))
                    {
                        // This source is used in the database build, and also has no
                        // owners, so should stay in master.
                        // Need to remove each item that is no longer used on database.
                        var itemIDsToRemove = source.Items
                            .Where(i => !usedItemIDs.Contains(i.ID))
                            .Select(i => i.ID)
                            .ToList();

                        // Only the unused items go; used ones remain so the database designs that
                        // reference them stay valid.
                        this.Master.Items.Delete(itemIDsToRemove);

                        continue;
                    }

                    // Database build doesn't use this source, so remove it (and all its items)
                    // from the master database.
                    Delete(source.ID);
                }

                // Persists the ownership removals and item changes for sources that were kept;
                // sources passed to Delete are saved inside Delete.
                Master.SyncEntities.SaveChanges();
            }
        }

        public void Create(SourceDto model)
        {
            // Validation runs before defaulting Type, so the model checks see the caller's Type.
            this.ValidateCreate(model);

            //Set default source type.
            if (model.Type == null)
            {
                // Only a null Type gets the default; an empty string is kept as given.
                model.Type = "Standard";
            }

            var entity = new EFSource();
            MapModelToEntity(model, entity);
            this.Master.SyncEntities.EFSources.Add(entity);
            // Saving before reading entity.ID makes the generated key available to copy back into
            // the model and to the audit entry.
            Master.SyncEntities.SaveChanges();

            model.ID = entity.ID;
            this.AuditLogger.LogSyncSourceCreated(Master.AuthorisationRequestor, entity);
            // The audit entry lives in MasterEntities, a different context from SyncEntities, so
            // it needs its own SaveChanges; if this save fails, the source is already stored.
            MasterEntities.SaveChanges();

            // Client name and version are null because a new source has no sync log yet; the final
            // argument is false here and true in Delete.
            MasterLogger.LogSyncSource(model, GetUserID(), GetOwnersOfSource(model.ID), null, null, GetOrganisationGUID(), false);
        }

        public void Delete(int id, bool fromCA = false)
        {
            // Two guard checks run before anything is removed: the shared user-upload source and
            // any source linked to a solution are rejected with NotValidException, leaving all
            // data untouched.
            var entity = base.GetEntityByID(id);

            if (entity.IsTheSharedUserUploadSource)
            {
                var message = new List<Message>
                        {new Message(LanguageResources.Language.CannotDeleteTheSharedUserUploadSource)};
                throw new NotValidException(new Report("Source", id.ToString(), message));
            }

            if (SolutionsRepository.HasLinkedSolutions(SyncSourceId.From(id)))
            {
                var message = new List<Message>
                        {new Message($"CANNOT_DELETE_SOLUTION_ITEM:{"Source"}:{entity.Name}")};
                throw new NotValidException(new Report("Source", id.ToString(), message));
            }

            // The model and the latest log's client name and version are captured before removal,
            // so the closing log call can still report them after the source row is gone.
            var model = this.CreateModelFromEntity(entity);
            var userID = GetUserID();

            var latestLog = this.GetLatestLogBySourceID(model.ID);
            var ownerIDs = this.GetOwnersOfSource(model.ID);
            var clientName = latestLog?.ClientName;
            var clientVersion = latestLog?.ClientVersion;
            var organisationGUID = GetOrganisationGUID();


            // ToList copies the item IDs first, so deleting items does not alter the collection
            // being enumerated.
            foreach (var itemID in entity.Items.Select(i => i.ID).ToList())
            {
                this.Master.Items.Delete(itemID, true);
            }

            foreach (var script in entity.SyncScripts)
            {
                // Each sync script on the source has its own preview table, dropped through the
                // wrapped sync connection.
                PreviewTableUtilities.DropPreviewTable(Master.GetWrappedSyncConnection(), script);
            }

            if (!fromCA)
            {
                // Stored part files are deleted only when fromCA is false; when it is true the
                // files are left in item storage.
                this.Master.ItemStorageFactory.CreatePartStorage().DeleteAllFilesForSource(entity);
            }

            // Processing tasks and upload sessions referencing the source are removed explicitly
            // in the same save as the source itself.
            var sourceProcessingTasksToRemove = Master.SyncEntities.SourceProcessingTasks.Where(task => task.SourceID == entity.ID).ToList();
            Master.SyncEntities.SourceProcessingTasks.RemoveRange(sourceProcessingTasksToRemove);

            var uploadSessionsToRemove = Master.SyncEntities.UploadSessions.Where(session => session.SourceID == entity.ID).ToList();
            Master.SyncEntities.UploadSessions.RemoveRange(uploadSessionsToRemove);

            this.Master.SyncEntities.EFSources.Remove(entity);

            // Commits the task, session and source removals together before the audit entry is
            // written to the other context.
            Master.SyncEntities.SaveChanges();

            this.AuditLogger.LogSyncSourceDeleted(Master.AuthorisationRequestor, entity);
            MasterEntities.SaveChanges();

            MasterLogger.LogSyncSource(model, userID, ownerIDs, clientName, clientVersion, organisationGUID, true);
        }

        /// <summary>
        /// Deletes in list order with fromCA left false; each Delete saves on its own, so a failure
        /// partway leaves the earlier sources already deleted.
        /// </summary>
        public void Delete(List<int> ids)
        {
            foreach (var id in ids)
            {
                this.Delete(id);
            }
        }

        public bool DoesSourceExist(string name)
        {
            // Comparison lowers both sides, so "Sales" matches an existing "SALES".
            return Master.SyncEntities.EFSources.Any(s => s.Name.ToLower().Equals(name.ToLower()));
        }

        public IEnumerable<SourceDto> GetAll()
        {
            int totalCount;
            // Uses the defaults of the overload below: sorted by Name ascending, skip 0, take 0;
            // the total count is discarded.
            return this.GetAll(out totalCount);
        }

        public IEnumerable<SourceDto> GetAll(out int totalCount, string sortColumn = "Name", bool sortDescending = false, int skip = 0, int take = 0)
        {
            // Get the database values and sort
            var query = this.EntityQueryFactory.GetEntityPageQueryWithTotalCount(null, sortColumn, sortDescending, skip, take);
            var db = query.q;
            totalCount = query.totalCount;
            // The page is materialised with ToList; each entity is then mapped to a SourceDto
            // lazily as the caller enumerates.
            var queryResults = db.ToList();

            return queryResults
                .Select(CreateModelFromEntity);
        }

        public PageResponse<SourceDto> GetAll(PageRequest request)
        {
            // PageRequest-driven variant returning mapped models with the total count reported by
            // the query factory.
            var query = this.EntityQueryFactory.GetEntityPageQueryWithTotalCount(null, request);
            var db = query.q;
            var totalCount = query.totalCount;
            var queryResults = db.ToList();

            return new PageResponse<SourceDto>(CreateModelsFromEntities(db), totalCount);
        }


        /// <summary>
        /// Super users see every source. Others with read permission see unowned sources plus their
        /// own; without it, only their own. Example: user 7 with sources A (no owners), B (owned by
        /// 7) and C (owned by 9): with permission A and B, without only B. The filter is applied
        /// before paging, so the total count covers only visible sources.
        /// </summary>
        public PageResponse<SourceDto> GetAllForUser(UserId userID, PageRequest request, bool isAuthenticatedToReadSources)
        {
            var user = Master.Users.FindEntityByID(userID.Value);
            var entitySet = Master.SyncEntities.EFSources.AsQueryable();

            if (!user.IsSuperUser())
            {
                entitySet = isAuthenticatedToReadSources
                    ? entitySet.Where(s => s.SourceOwners.Count == 0 || s.SourceOwners.Select(so => so.OwnerID).Contains(userID.Value))
                    : entitySet.Where(s => s.SourceOwners.Select(so => so.OwnerID).Contains(userID.Value));
            }

            var query = this.EntityQueryFactory.GetEntityPageQueryWithTotalCount(entitySet, request);
            var db = query.q;
            var totalCount = query.totalCount;

            return new PageResponse<SourceDto>(CreateModelsFromEntities(db), totalCount);
        }

        public IEnumerable<SourceDto> GetAllUsedByDatabaseDesign(int databaseID)
        {
            var db = Master.DatabaseRepository.GetEntityByID(databaseID);
            // A database without a design references no items, so an empty list is returned
            // without parsing anything.
            if (!db.IsDesigned)
            {
                return new List<SourceDto>();
            }

            var project = JsonConvert.DeserializeObject<Project>(db.LatestVersion.Project);
            // Repair runs before reading the used item IDs, so the result reflects the repaired
            // project, with IsFinance passed through to the validator.
            ProjectValidator.Repair(project, db.IsFinance);

            var usedItemIDs = project.SyncItemIDsInUse();

            // A source qualifies when at least one of its items appears in the used set; the query
            // is composed here and runs when the mapped result is enumerated.
            var sources = SyncEntities.EFSources
                .Where(s => s.Items.Any(i => usedItemIDs.Contains(i.ID)));

            return CreateModelsFromEntities(sources);
        }


        /// <summary>
        /// Both obsolete lookups forward straight to InterimSourceRepository, so behaviour such as
        /// throwing for a missing source is its own.
        /// </summary>
        [Obsolete("Inject and use IInterimSourceRepository directly.")]
        public SourceDto GetByID(int id)
        {
            return InterimSourceRepository.GetByID(id);
        }

        [Obsolete("Inject and use IInterimSourceRepository directly.")]
        public SourceDto GetByName(string name)
        {
            return InterimSourceRepository.GetByName(name);
        }

        public string GetPersonalUserUploadSourceName(UserId userID)
        {
            // Prefix plus numeric ID, e.g. user 42 gives "User_42".
            return $"{"User_"}{userID.Value}";
        }

        /// <summary>
        /// Returns the latest SourceLog entity for the given sourceID Entity, null if there is no logs
        /// </summary>
        public EFSourceLog GetLatestLogBySourceID(int sourceID)
        {
            // Latest means greatest StartDate; FirstOrDefault gives null for a source with no
            // logs.
            EFSourceLog latestSourceLog = this.SyncEntities.EFSourceLogs
                .Where(s => s.SourceID.Equals(sourceID))
                .OrderByDescending(sl => sl.StartDate)
                .FirstOrDefault();

            return latestSourceLog;
        }

        /// <summary>
        /// The EndDate of the most recent source log for the given source, which has a Status of Finished
        /// </summary>
        public DateTime? GetLastSuccessfulSyncDate(int sourceID)
        {
            // Returns the EndDate of the Finished log with the latest StartDate; null when there
            // is no such log.
            return GetLastSuccessfulSyncLog(sourceID)?.EndDate;
        }

        /// <summary>
        /// The duration of the most recent source log for the given source, which has a Status of Finished
        /// </summary>
        public TimeSpan? GetLastSuccessfulSyncDuration(int sourceID)
        {
            // Duration is EndDate minus StartDate of that log, e.g. started 10:00 and ended 10:05
            // gives five minutes; null when no finished log exists.
            var latestSyncLog = GetLastSuccessfulSyncLog(sourceID);
            if (latestSyncLog != null)
            {
                var endDate = latestSyncLog.EndDate;
                var startDate = latestSyncLog.StartDate;
                return endDate - startDate;
            }
            return null;
        }


        public IEnumerable<SourceOwner> GetOwnersOfSource(int sourceID)
        {
            // Returns a deferred query, so each enumeration reads the current owner rows from the
            // database.
            return this.Master.SyncEntities.SourceOwners.Where(so => so.SourceID == sourceID);
        }

        /// <summary>
        /// Explicit interface implementation: the purge is reached only through IUserPurgeable and
        /// runs the ownership clean-up for that user's ID.
        /// </summary>
        void IUserPurgeable.PurgeForUser(EFUser user)
        {
            this.CleanUpSourcesOfRemovedUser(user.ID);
        }

        public SourceDto TryGetByName(string name)
        {
            try
            {
                // Only NotFoundException becomes null; any other failure still propagates.
                return InterimSourceRepository.GetByName(name);
            }
            catch (NotFoundException)
            {
                return null;
            }
        }

        public void Update(SourceDto model)
        {
            // LastUpdated and Status are copied from the stored entity into the model, so mapping
            // the model back cannot change them from caller-supplied values.
            var entity = this.GetEntityByID(model.ID);

            // Set values that will stay the same into the model.
            model.LastUpdated = entity.LastUpdated;
            model.Status = entity.Status;

            // Name and Type comparisons are exact, so even a case-only rename such as "Sales" to
            // "sales" is rejected. Unlike Create and Delete, no audit entry is written here.
            ValidateUpdate(model, entity);

            this.MapModelToEntity(model, entity);

            Master.SyncEntities.SaveChanges();

            var latestLog = this.GetLatestLogBySourceID(model.ID);
            MasterLogger.LogSyncSource(model, GetUserID(), GetOwnersOfSource(model.ID), latestLog?.ClientName, latestLog?.ClientVersion, GetOrganisationGUID(), false);
        }

        public void NotifyLegacySyncFileUploadOccurred()
        {
            // Any legacy file upload flags every database for a rebuild, with
            // DataItemsModifiedBySync as the trigger.
            this.DatabaseBuildFlagManager.SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.DataItemsModifiedBySync);
        }

        public void SetOwnersForSource(int sourceID, IEnumerable<UserId> ownerIDs, bool isSourceLocked = false)
        {
            // User IDs are unwrapped to ints; a null ownerIDs stays null in the command because of
            // the ?. operator.
            var command = new SetOwnersCommand(
                sourceID,
                ownerIDs?.Select(userId => userId.Value),
                isSourceLocked);

            this.SetOwnersForSourceCommandHandler.Handle(command);
        }

        internal IEnumerable<EFSolution> GetLinkedSolutionsForSource(EFSource sourceEntity)
        {
            // Both queries are deferred; the solution-ID query becomes a subquery when the
            // returned sequence is enumerated.
            var linkedSolutionIds = this.MasterEntities.EFSolutionSources
                .Where(ss => ss.SourceID == sourceEntity.ID)
                .Select(ssi => ssi.SolutionID);

            return this.MasterEntities.EFSolutions
                              .Where(s => linkedSolutionIds.Contains(s.ID));

        }

        protected EFSourceLog GetLastSuccessfulSyncLog(int sourceID)
        {
            // Only logs with Status "Finished" count, and the one with the latest StartDate wins.
            return this.SyncEntities.EFSourceLogs.Where(s => s.SourceID == sourceID && s.Status == "Finished")
                .OrderByDescending(sl => sl.StartDate)
                .FirstOrDefault();
        }


        public int GetBudgetItemCount(int sourceID)
        {
            // Each of these counters loads the source entity and counts over its Items navigation
            // collection.
            var source = FindEntityByID(sourceID);

            return source.Items.Count(item => item.LooksLikeBudgetData);
        }

        public int GetIncrementalItemCount(int sourceID)
        {
            var source = FindEntityByID(sourceID);

            return source.Items.Count(item => item.IsIncremental);
        }

        public IDictionary<string, int> GetIncrementalProcessTypeCounts(int sourceID)
        {
            var source = FindEntityByID(sourceID);

            // Groups incremental items by process type, e.g. types "A", "A", "B" give {"A": 2,
            // "B": 1}; ToDictionary throws if a group key is null.
            var result = source.Items
               .Where(item => item.IsIncremental)
               .GroupBy(item => item.IncrementalProcessType)
               .ToDictionary(group => group.Key, group => group.Count());

            return result;
        }

        public int GetItemCount(int sourceID)
        {
            var source = FindEntityByID(sourceID);

            return source.Items.Count;
        }

        public SourceContext.LatestSyncCounters GetLatestSyncCounters(int sourceLogId)
        {
            // Grouping by the constant 1 puts every item log into one group, so all counters come
            // from one aggregate query. Example: five logs, three Finished, one Failed with two
            // warnings, one Syncing: total 5, successful 3, failed 1, warning 1. States other than
            // Failed and Finished add only to the total.
            var query = this.Master.SyncEntities.EFItemLogs
                .Where(il => il.SourceLogID == sourceLogId)
                .GroupBy(itemLog => 1)
                .Select(grouping => new SourceContext.LatestSyncCounters
                {
                    TotalItemCount = grouping.Count(),
                    FailedItemCount = grouping.Sum(g => g.Status == "Failed" ? 1 : 0),
                    SuccessfulItemCount = grouping.Sum(g => g.Status == "Finished" ? 1 : 0),
                    WarningItemCount = grouping.Sum(g => g.WarningCount > 0 ? 1 : 0),
                })
                .SingleOrDefault();

            // No matching logs means no group and a null result, replaced by Default with all
            // counters zero. Default is one shared instance, so changes to a returned default are
            // seen by later callers.
            return query ?? LatestSyncCounters.Default;
        }

        public SourceContext.PartsCounters GetLastestSyncCountsBlock(int sourceLogId)
        {
            // Joins each item log to every part of its item, then counts a part in each category
            // whose LatestSync marker is non-null, so one part can count in several categories.
            // Example: an item with four parts, one replaced and two new: total 4, replaced 1, new
            // 2, patched 0.
            var query = this.Master.SyncEntities.EFItemLogs
                .Where(il => il.SourceLogID == sourceLogId)
                .Join(this.Master.SyncEntities.EFParts, itemLog => itemLog.ItemID, part => part.ItemID, (itemLog, part) => new { itemLog, part })
                .GroupBy(itemLogPart => 1, itemLogPart => itemLogPart.part)
                .Select(grouping => new PartsCounters
                {
                    TotalPartsCount = grouping.Count(),
                    ReplacedPartCount = grouping.Sum(g => g.LatestSyncReplaced == null ? 0 : 1),
                    PatchFailedPartCount = grouping.Sum(g => g.LatestSyncPatchFailed == null ? 0 : 1),
                    PatchedPartCount = grouping.Sum(g => g.LatestSyncPatched == null ? 0 : 1),
                    NewPartCount = grouping.Sum(g => g.LatestSyncNew == null ? 0 : 1)
                })
                .SingleOrDefault();

            return query ?? PartsCounters.Default;
        }

        public long? GetSizeOfItemsInBytes(int sourceID)
        {
            // Returns null for an unknown source and 0 for a source with no items.
            int sourceCount = this.Master.SyncEntities.EFSources.Count(src => src.ID == sourceID);
            if (sourceCount == 0)
            {
                return null;
            }

            var items = this.Master.SyncEntities.EFItems.Where(item => item.SourceID == sourceID);

            long result = 0;

            foreach (var item in items)
            {
                // Size comes from one GetItemSizeInBytes call per item, summed in a long.
                result += this.Master.Items.GetItemSizeInBytes(item.ID);
            }

            return result;
        }

        public int GetSnapshotItemCount(int sourceID)
        {
            var source = FindEntityByID(sourceID);

            return source.Items.Count(item => item.IsSnapshot);
        }

        public int GetSplitViewItemCount(int sourceID)
        {
            var source = FindEntityByID(sourceID);

            return source.Items.Count(item => item.IsSplitView);
        }

        public int GetViewItemCount(int sourceID)
        {
            var source = FindEntityByID(sourceID);

            return source.Items.Count(item => item.IsView);
        }

        private void ValidateCreate(SourceDto model)
        {
            // All problems are collected before throwing, so one NotValidException reports both
            // model errors and a duplicate name.
            var messages = ValidateModel(model);

            // The uniqueness check ignores case and excludes the model's own ID, so "Sales"
            // clashes with an existing "SALES".
            if (Master.SyncEntities.EFSources.Any(s => s.ID != model.ID && s.Name.ToLower() == model.Name.ToLower()))
            {
                messages.Add(new Message("Name", "NOT_UNIQUE"));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("Source", model.ID.ToString(), messages));
            }
        }

        private void ValidateUpdate(SourceDto model, EFSource entity)
        {
            var messages = ValidateModel(model);

            if (model.Type != entity.Type)
            {
                messages.Add(new Message("Type", LanguageResources.Language.CannotUpdateSourceTypes));
            }

            if (model.Name != entity.Name)
            {
                messages.Add(new Message("Name", LanguageResources.Language.CannotRenameSources));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("Source", model.ID.ToString(), messages));
            }
        }

        protected override void MapEntityToModel(EFSource entity, SourceDto model)
        {
            // Mapping is delegated to the interim repository's common routine, so DTOs from this
            // context match those from InterimSourceRepository.GetByID.
            this.InterimSourceRepository.MapEntityToModelCommon(entity, model);
        }

        public bool SourceIsSyncing(int sourceID)
        {
            var latestSyncLog = GetLatestLogBySourceID(sourceID);

            // Status is re-read with SQL for the latest log; false when the source has never had a
            // log.
            return latestSyncLog != null && SourceIsSyncingFromSourceLogID(latestSyncLog.ID);
        }

        public void CancelDuplicateSync(int sourceID)
        {
            // Two paths: a source marked Syncing gets a full Sync_Cancel, which also sets Canceled
            // status, notifies the event bus and writes a LogSync entry. Otherwise only leftover
            // Syncing logs, queued or syncing items and their item logs are canceled, the source
            // status is left alone and no event is sent.
            var source = GetEntityByID(sourceID);

            if (source.Status == "Syncing")
            {
                // The source is marked as syncing. So cancel normally.
                Sync_Cancel(sourceID, "Canceled because another sync process has started.");
            }
            else
            {
                // Potentially the source log is still syncing
                CancelSyncingSourceLogs(source.ID, "New sync started. Ensuring old sync source logs and items canceled before starting new sync.");

                // Potentially the items are still syncing
                CancelSourceItems(source, "New sync started. Ensuring old sync source logs and items canceled before starting new sync.");

                SyncEntities.SaveChanges();
            }
        }

        public void Sync_Cancel(int sourceID, string message = "Canceled")
        {
            var source = GetEntityByID(sourceID);

            // Captured before the status changes, so the end event below fires only for a source
            // that was actually syncing.
            var wasActive = source.Status == "Syncing";

            this.CancelSyncingSourceLogs(source.ID, message);
            this.CancelSourceItems(source, message);

            source.Status = "Canceled";
            source.SyncInitiatedBy = null;

            // The cancel message is also put on the cached latest log, which may not be one of the
            // Syncing logs canceled above.
            var sourceLog = this.SourceLogCache.GetLatestLogForEntity(sourceID);
            sourceLog.Message = message;
            
            SyncEntities.SaveChanges();

            if (wasActive)
            {
                // The subdomain is null when the organisation has none; the event reports status
                // "Canceled" against the latest log's ID.
                this.Master.EventBus.Notify<SyncSourceSyncEndedEvent>(new SyncSourceSyncEndedEvent(
                            (string)this.OrganisationProvider.Organisation.Subdomain.GetValueOrDefault((Subdomain)null),
                            source.ID,
                            source.Name,
                            "Canceled",
                            sourceLogID: sourceLog.ID,
                            moment: null,
                            isAdHoc: false));
            }

            // Written after the save and on every cancel, whether or not the source was active.
            this.Master.LogSync.Create(LogSync.CreateFrom(sourceLog));
        }

        public void Sync_End(int sourceID, bool isAdHoc = false)
        {
            // End and fail both go through command handlers, with commands built for classic
            // processing; the isAdHoc flag is passed through.
            this.SyncEndHandler.Handle(
                    TerminationCommandFactory.CreateSourceSyncEndCommandForClassicProcessing(sourceID, isAdHoc));
        }
        
        public void Sync_Fail(int sourceID, SourceFailRequest request, bool isAdHoc = false)
        {
            // Forwards only the request's message to the string overload.
            this.Sync_Fail(sourceID, request.Message, isAdHoc);
        }
        
        public void Sync_Fail(int sourceID, string message, bool isAdHoc = false)
        {
            this.SyncFailHandler.Handle(
                TerminationCommandFactory.CreateSourceSyncFailCommandForClassicProcessing(sourceID, isAdHoc, message));
        }

        public void Sync_Process(int sourceID)
        {
            var latestSyncLog = SourceLogCache.GetLatestLogForEntity(sourceID);
            // Passes the latest log's ID, or Maybe.None when the source has no log.
            this.ProcessSourceHandler.Handle(new ProcessSourceCommand(sourceID, latestSyncLog == null ? Maybe<int>.None : latestSyncLog.ID));

            var source = this.GetEntityByID(sourceID);
            // Reached only after the processing handler returns; if it throws, the status and
            // initiator are left unchanged.
            source.Status = "Available";
            source.SyncInitiatedBy = null;

            SyncEntities.SaveChanges();
        }

        public void CustomActionsSyncStart(int sourceID, SourceStartRequest model)
        {
            // Both start methods cancel any duplicate sync first, then start with different modes
            // and origins: this one uses ProcessingInstructedViaAdhocProcessingApi with
            // "ProgrammaticAPI".
            this.CancelDuplicateSync(sourceID);
            this.SyncStartHandler.Handle(new SourceSyncStartCommand(
                sourceID,
                this.Master.User.ID,
                model,
                SourceSessionStartMode.ProcessingInstructedViaAdhocProcessingApi,
                "ProgrammaticAPI"));
        }
        public void Sync_Start(int sourceID, SourceStartRequest model, bool isUserUpload)
        {
            // Classic processing start; the origin is "DirectUpload" for user uploads, otherwise
            // "WebAPI".
            this.CancelDuplicateSync(sourceID);
            this.SyncStartHandler.Handle(new SourceSyncStartCommand(
                 sourceID,
                 this.Master.User.ID,
                 model,
                 SourceSessionStartMode.ClassicProcessing,
                 isUserUpload ? "DirectUpload" : "WebAPI"));
        }

        public void UploadSyncConfigFile(int sourceID, string fileName, Stream stream)
        {
            // Returns without action unless the provider setting is "S3".
            if (SystemSettingsRepository.Sync_Storage_Provider != "S3") return;

            var source = this.GetEntityByID(sourceID);
            var latestSyncLog = this.GetLatestLogBySourceID(sourceID);

            // The latest log's status is read from the database, so the upload is refused once
            // that sync has ended.
            if (!SourceIsSyncingFromSourceLogID(latestSyncLog.ID))
            {
                throw new BadRequestException("Cannot upload sync file unless sync is in progress.");
            }

            // The key returned by storage is recorded on the log, so RetrieveSyncConfigFile can
            // later find the file.
            var s3Key = SourceStorage.StoreSyncConfigFile(source, fileName, stream);
            latestSyncLog.SyncFileKey = s3Key;
            this.Entities.SaveChanges();
        }

        public SyncConfigFileData RetrieveSyncConfigFile(string syncConfigFileKey)
        {
            // Unlike the upload and purge methods, which return quietly, retrieval under a non-S3
            // provider throws NotAuthorisedException.
            switch (SystemSettingsRepository.Sync_Storage_Provider)
            {
                case "S3":
                    return SourceStorage.RetrieveSyncConfigFile(syncConfigFileKey);
                default:
                    throw new NotAuthorisedException("Must have S3 storage provider to store and retrieve sync files");
            }
        }

        public void PurgeAllSyncConfigFiles()
        {
            // The purge methods do nothing unless the provider setting is "S3".
            if (SystemSettingsRepository.Sync_Storage_Provider != "S3") return;

            SourceStorage.PurgeAllSyncConfigFiles();
        }

        public void PurgeAllSyncLogFilesS3()
        {
            if (SystemSettingsRepository.Sync_Storage_Provider != "S3") return;

            this.SyncLogStorage.PurgeAllSyncLogFiles();
        }

        public void UploadSyncLogFileS3(int sourceID, string entries, bool isClassicProcessing)
        {
            if (SystemSettingsRepository.Sync_Storage_Provider != "S3") return;

            var source = GetEntityByID(sourceID);
            var latestSourceLog = GetLatestLogBySourceID(sourceID);
            // The key is derived from the latest source log, and the file is stored against that
            // log.
            var key = this.SyncLogKeyGenerator.GenerateKey(latestSourceLog);

            SyncLogStorage.StoreSyncLogFile(latestSourceLog, entries, key);

            if (isClassicProcessing)
            {
                // Only classic processing records the key on the LogSync entry, which is looked up
                // by source name.
                this.Master.LogSync.UpdateSyncLogFileKey(source.Name, key);
            }
        }

        public SyncLogFileData RetrieveSyncLogFile(string syncLogFileKey)
        {
            switch (SystemSettingsRepository.Sync_Storage_Provider)
            {
                case "S3":
                    return SyncLogStorage.RetrieveSyncLogFile(syncLogFileKey);
                default:
                    throw new NotAuthorisedException(
                        "Must have S3 storage provider to store and retrieve sync client logs");
            }
        }

        public Guid GetOrganisationGUID()
        {
            // Casts the organisation's ID to Guid for logging.
            return (Guid)this.OrganisationProvider.Organisation.ID;
        }

        public int GetUserID()
        {
            return Master.User.ID;
        }

        

        internal void CleanUpFileParts(int sourceID)
        {
            var source = GetEntityByID(sourceID);

            // Removes stored parts whose items no longer exist for this source.
            Master.ItemStorageFactory.CreatePartStorage().DeletePartsForItemsThatNoLongerExist(source);
        }

        internal Maybe<EFSourceLog> GetLatestSyncingSourceLog(int sourceID)
        {
            var sourceLog = SourceLogCache.GetLatestLogForEntity(sourceID);
            // A null cached log gives null Status and so None; only a log still in "Syncing" is
            // returned.
            return sourceLog?.Status == "Syncing"
                ? sourceLog
                : Maybe<EFSourceLog>.None;
        }

        internal EFSourceLog CreateServerSideInitiatedSourceSession(EFSource source)
        {
            // The new log takes the brand's short name as client name, the executing assembly's
            // version, the current UTC time and the current user; Status is not set here.
            var log = new EFSourceLog
            {
                ClientName = this._brandProvider.GetBrand().Core.ShortName,
                ClientVersion = Assembly.GetExecutingAssembly()?.GetName().Version.ToString(),
                StartDate = DateTime.UtcNow,
                UserID = Master.User.ID,
            };

            // The log is attached to the source but not saved here; invalidating the cache makes
            // the next GetLatestLogForEntity read afresh rather than return an older log.
            source.SourceLogs.Add(log);
            SourceLogCache.Invalidate();

            return log;
        }

        /// <summary>
        /// Item counts for one sync log, filled by GetLatestSyncCounters.
        /// </summary>
        public class LatestSyncCounters
        {
            public int TotalItemCount { get; set; }

            public int FailedItemCount { get; set; }

            public int SuccessfulItemCount { get; set; }

            public int WarningItemCount { get; set; }

            public static readonly LatestSyncCounters Default = new LatestSyncCounters();
        }

        /// <summary>
        /// Part counts for one sync log, filled by GetLastestSyncCountsBlock.
        /// </summary>
        public class PartsCounters
        {
            public int TotalPartsCount { get; set; }

            public int ReplacedPartCount { get; set; }

            public int PatchFailedPartCount { get; set; }

            public int PatchedPartCount { get; set; }

            public int NewPartCount { get; set; }

            public static readonly PartsCounters Default = new PartsCounters();
        }


        private void CancelSyncingSourceLogs(int sourceId, string message)
        {
            // One timestamp is shared by all canceled logs. Changes are made on tracked entities
            // and saved by the caller.
            var canceledDate = DateTime.UtcNow;

            // ToList materialises the Syncing logs before they are changed.
            SyncEntities.EFSourceLogs
                .Where(sl => sl.SourceID == sourceId && sl.Status == "Syncing").ToList()
                .ForEach(sl =>
                {
                    sl.EndDate = canceledDate;
                    sl.Message = message;
                    sl.Status = "Canceled";
                });
        }

        private void CancelSourceItems(EFSource source, string cancelReason)
        {
            var canceledDate = DateTime.UtcNow;

            // Items in queued or syncing states are set to Canceled; items get no end date or
            // message, unlike item logs.
            var itemsToCancel = GetQueuedOrSyncingItems(source.ID);
            foreach (var item in itemsToCancel)
            {
                item.Status = "Canceled";
            }

            // Selects Syncing item logs belonging to any of the source's logs, not only the
            // latest; saving is left to the caller.
            var itemLogsToCancel = Master.SyncEntities.EFItemLogs.Where(il => il.Status == "Syncing")
                .Join(Master.SyncEntities.EFSourceLogs.Where(sl => sl.SourceID == source.ID),
                    itemLog => itemLog.SourceLogID,
                    sourceLog => sourceLog.ID, (itemLog, sourceLog) => itemLog);

            foreach (var itemLog in itemLogsToCancel)
            {
                itemLog.EndDate = canceledDate;
                itemLog.Message = cancelReason;
                itemLog.Status = "Canceled";
            }
        }



        private IQueryable<EFItem> GetQueuedOrSyncingItems(int sourceID)
        {
            // The allowed states come from ItemStatuses.QUEUED_OR_SYNCING.
            return Master.SyncEntities.EFItems
                .Where(i => i.SourceID == sourceID && ItemStatuses.QUEUED_OR_SYNCING.Contains(i.Status));
        }

        private bool SourceIsSyncingFromSourceLogID(int sourceLogID)
        {
            // Reads the stored status through the wrapped sync connection instead of the EF
            // context, so unsaved tracked changes are not seen.
            return Master.GetWrappedSyncConnection().SingleStringValue($"select Status from [sync].[SourceLog] where ID = {sourceLogID}") == "Syncing";
        }

        private readonly static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used only to name the client on server-initiated source sessions.
        /// </summary>
        private readonly IBrandProvider _brandProvider;
    }
}
