/*
 * Loads, maps, queries and deletes database records in the master entity store, turning EFDatabase
 * entities into Database models with status, type and build name filled in. Most list queries pass
 * an expression predicate to the model enricher and return the resulting models as a materialised
 * list. The by-ID and per-user queries work out IsDesigned themselves by checking whether any
 * version row exists. Deletion authorises, publishes an event, removes settings, drops the live
 * and build SQL databases of designed databases, cleans finance account mappings, audits, saves
 * and then clears bookmarks. Readiness results are cached per database ID for the lifetime of each
 * repository instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts.DatabaseAction;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Events;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.ContextHelpers;
using Shared.EventBus;
using Shared.Exceptions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.FunctionalExtensions;
using Shared.Sql.Connection;
using Entities = Dorlavex.Master.Entities;
using Models = Dorlavex.Master.Models;
using Shared.Models;
using Dorlavex.Master.Helpers.Settings;
using Shared.Sql;

namespace Dorlavex.Master.Contexts.Database
{
    /// <summary>
    /// Extends the generic entity context for Database models and also converts between integer
    /// DatabaseId and DatabaseGuid identifiers.
    /// </summary>
    public class DatabaseRepository : EntityContext<Models.Database, EFDatabase>, IDatabaseRepository,
        IIdentifierContext<DatabaseId, DatabaseGuid>
    {
        /// <summary>
        /// The constructor is internal, so instances can only be built inside this assembly,
        /// typically through the container.
        /// </summary>
        internal DatabaseRepository(IMasterEntities masterEntities, ISyncEntities syncEntities,
            IMasterSqlConnectionCache masterSqlConnectionCache, IDatabaseAuthoriser databaseAuthoriser,
            IDatabaseModelEnricher databaseModelEnricher,
            IVersionContext versionContext, IDatabaseSettingsContext databaseSettingsContext,
            IAuthorisationRequestor authorisationRequestor, IBookmarkContext bookmarkContext,
            IApplicationErrorLogger applicationErrorLogger, IInternalLogAuditContext auditLogger,
            Lazy<ISourceContext> lazySourceContext, IEventBus eventBus) : base(masterEntities)
        {
            MasterEntities = masterEntities;
            SyncEntities = syncEntities;
            DatabaseAuthoriser = databaseAuthoriser;
            MasterSqlConnectionCache = masterSqlConnectionCache;
            DatabaseModelEnricher = databaseModelEnricher;
            VersionContext = versionContext;
            DatabaseSettingsContext = databaseSettingsContext;
            AuthorisationRequestor = authorisationRequestor;
            BookmarkContext = bookmarkContext;
            ApplicationErrorLogger = applicationErrorLogger;
            AuditLogger = auditLogger;
            LazySourceContext = lazySourceContext;
            EventBus = eventBus;

            // Tells the base context that the model property Title corresponds to the entity
            // property DisplayName.
            ModelToEntityPropertiesMap = new Dictionary<string, string>
            {
                {nameof(Models.Database.Title), nameof(EFDatabase.DisplayName)}
            };
        }

        private IMasterEntities MasterEntities { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IEventBus EventBus { get; }
        private ISyncEntities SyncEntities { get; }
        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }

        private IDatabaseModelEnricher DatabaseModelEnricher { get; }
        private IVersionContext VersionContext { get; }

        private IDatabaseSettingsContext DatabaseSettingsContext { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        private IBookmarkContext BookmarkContext { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }
        private IInternalLogAuditContext AuditLogger { get; }
        /// <summary>
        /// Held lazily so the source context is resolved only when a finance database is deleted.
        /// </summary>
        private Lazy<ISourceContext> LazySourceContext { get; }

        /// <summary>
        /// Queries the entity set directly and performs no authorisation check.
        /// </summary>
        public bool DoesDatabaseExistByID(int id)
        {
            return MasterEntities.EFDatabases.Any(d => d.ID == id);
        }

        /// <summary>
        /// Passing false skips AuthoriseReadAll; GetAllDatabasesUsingItems relies on this to search
        /// every database.
        /// </summary>
        public IEnumerable<Models.Database> GetAll(bool checkAuth = true)
        {
            if (checkAuth)
            {
                this.DatabaseAuthoriser.AuthoriseReadAll();
            }

            return FilteredEnrichedDatabaseModels(d => true);
        }

        /// <summary>
        /// Projects straight from EFDatabases without going through the enricher.
        /// </summary>
        public IEnumerable<DatabaseMini> GetAll_Mini(bool checkAuth = true)
        {
            if (checkAuth)
            {
                this.DatabaseAuthoriser.AuthoriseReadAll();
            }

            return MasterEntities.EFDatabases.SelectMiniEntityToModel();
        }

        /// <summary>
        /// Returns the same set as GetAll but never authorises.
        /// </summary>
        public IEnumerable<Models.Database> GetAllRealTimeDatabases()
        {
            return FilteredEnrichedDatabaseModels(d => true);
        }

        public Models.Database GetByID(int id)
        {
            // A single query returns the entity together with a flag saying whether any version
            // row references it, so IsDesigned is known without loading the versions.
            var database = MasterEntities.EFDatabases
                .Where(d => d.ID == id)
                .Select(d => new
                {
                    d,
                    IsDesigned = MasterEntities.EFVersions
                        .Any(v => v.DatabaseID == id)
                })
                .FirstOrDefault();

            // Returns null for an unknown ID; GetStatus turns that null into Deleted.
            if (database != null)
            {
                database.d.SetIsDesigned(database.IsDesigned);
                return CreateModelFromEntity(database.d);
            }

            return null;
        }

        /// <summary>
        /// Reads the DefaultSplit setting without authorisation and returns null when the setting
        /// is absent.
        /// </summary>
        public RestrictionXml GetDefaultRestrictionXml(int databaseID)
        {
            var split = DatabaseSettingsContext.WithoutAuth_GetByDatabaseAndNameOrNone(databaseID, "DefaultSplit");

            if (!split.HasNoValue)
            {
                var valueSplitXml = split.GetValueOrThrow().Value;

                return RestrictionXml.FromXml(valueSplitXml);
            }

            return null;
        }

        /// <summary>
        /// Empty input returns early without loading every database. Otherwise a designed database
        /// matches when an item object name appears among its latest project's SQL names in use;
        /// for example, items A and B against names B and C intersect on B, so that database is
        /// included. The result is lazy, so VersionContext is queried again for each designed
        /// database every time it is enumerated.
        /// </summary>
        public IEnumerable<Models.Database> GetAllDatabasesUsingItems(IEnumerable<DataPoolItem> items)
        {
            if (!items.Any())
            {
                return Enumerable.Empty<Models.Database>();
            }

            return this
                .GetAll(false)
                .Where(d => d.IsDesigned)
                .Where(d =>
                    items.Select(item => item.ItemObjectName)
                        .Intersect(VersionContext
                            .GetLatestProjectForDatabase(d.ID).SyncItemSqlNamesInUse()
                        )
                        .Any()
                );
        }

        /// <summary>
        /// Matches DisplayName exactly and always authorises, unlike GetAll.
        /// </summary>
        public IEnumerable<Models.Database> GetAllByDisplayName(string displayName)
        {
            this.DatabaseAuthoriser.AuthoriseReadAll();

            return FilteredEnrichedDatabaseModels(d =>
                d.DisplayName == displayName
            );
        }

        public IEnumerable<Models.Database> GetAllForFavourites()
        {
            return FilteredEnrichedDatabaseModels(d =>
                d.Favourites.Count > 0
            );
        }

        /// <summary>
        /// The comparison is strict, so a NextRun equal to nextRunTime is not yet due. Databases
        /// with no NextRun are never returned.
        /// </summary>
        public IEnumerable<Models.Database> GetAllToBuild(DateTime nextRunTime)
        {
            return FilteredEnrichedDatabaseModels(d =>
                d.NextRun.HasValue && d.NextRun.Value < nextRunTime
            );
        }

        /// <summary>
        /// A BuildJobID made only of whitespace counts as absent.
        /// </summary>
        public IEnumerable<Models.Database> GetAllWithBuildJobID()
        {
            return FilteredEnrichedDatabaseModels(d =>
                d.BuildJobID != null && d.BuildJobID.Trim() != string.Empty
            );
        }

        /// <summary>
        /// Contains becomes part of the predicate expression; an empty ID list yields an empty
        /// result.
        /// </summary>
        public IEnumerable<Models.Database> GetByIDs(IEnumerable<int> databaseIDs)
        {
            return FilteredEnrichedDatabaseModels(d =>
                databaseIDs.Contains(d.ID)
            );
        }

        /// <summary>
        /// ToList runs the query first, because SetIsDesigned is applied in memory and returns the
        /// entity for CreateModelsFromEntities. No authorisation check is made.
        /// </summary>
        public IEnumerable<Models.Database> GetAllForUser(UserId userID)
        {
            return MasterEntities.EFUserDatabases
                .Where(ud => ud.UserID == userID.Value)
                .Select(ud => new
                {
                    Database = ud.Database,
                    IsDesigned = MasterEntities.EFVersions.Any(v => v.DatabaseID == ud.Database.ID)
                })
                .ToList()
                .Select(r => r.Database.SetIsDesigned(r.IsDesigned))
                .To(CreateModelsFromEntities);
        }

        /// <summary>
        /// The UseABSwapMethod setting, defaulting to false, decides which build database name is
        /// derived from the model name.
        /// </summary>
        public override Models.Database CreateModelFromEntity(EFDatabase entity)
        {
            var useABSwapMethod =
                new SettingsManager<EFSetting>(entity).GetBooleanSetting("UseABSwapMethod", false);
            var model = base.CreateModelFromEntity(entity);

            model.BuildName = GetBuildDatabaseName.Get(model.Name, useABSwapMethod);
            // Overrides the Type set during mapping: only a case-insensitive match of Finance
            // gives Finance, and every other value gives Default.
            model.Type = GetDatabaseType(entity);
            return model;
        }

        /// <summary>
        /// Order matters: authorisation comes first, the delete event is published before the row
        /// is removed, SaveChanges commits the removal, and bookmarks keyed by the ID string are
        /// cleaned only after the commit.
        /// </summary>
        public void Delete(int id)
        {
            DatabaseAuthoriser.AuthoriseDeleteByID(id);
            this.EventBus.Notify(new DatabaseDeleteEvent(Guid.NewGuid(), id));
            var dbEntity = GetEntityByID(id);
            Delete(dbEntity);
            MasterEntities.SaveChanges();
            this.BookmarkContext.CleanupBookmarksForEntity("Database", id.ToString());
        }

        public void Delete(List<int> ids)
        {
            // Reuses the single-ID overload for each ID, so every one is authorised, deleted and
            // saved separately.
            ProcessBulkOperation(Delete, ids, nameof(Models.Database));
        }

        /// <summary>
        /// Neither authorises nor saves; callers must call SaveChanges afterwards. The swap setting
        /// is read before the settings are removed.
        /// </summary>
        public void Delete(EFDatabase database)
        {
            var useABSwapMethod =
                new SettingsManager<EFSetting>(database).GetBooleanSetting("UseABSwapMethod", false);
            MasterEntities.EFSettings.RemoveRange(database.Settings);
            // Only designed databases have physical SQL databases. The build and live drops sit in
            // separate try blocks, so a failure in one is logged, the other is still attempted,
            // and the record is still removed.
            if (database.IsDesigned)
            {
                var buildName = GetBuildDatabaseName.Get(database.Name, useABSwapMethod);
                try
                {
                    if (MasterSqlConnectionCache.WrappedSqlConnection.DatabaseExists(buildName))
                        MasterSqlConnectionCache.WrappedSqlConnection.DatabaseDrop(buildName, true);
                }
                catch (Exception ex)
                {
                    ApplicationErrorLogger.LogException(ex, "EXCEPTION");
                }

                try
                {
                    if (MasterSqlConnectionCache.WrappedSqlConnection.DatabaseExists(database.Name))
                        MasterSqlConnectionCache.WrappedSqlConnection.DatabaseDrop(database.Name, true);
                }
                catch (Exception ex)
                {
                    ApplicationErrorLogger.LogException(ex, "EXCEPTION");
                }
            }

            // Finance databases also need their account mapping sync sources removed through the
            // lazily resolved source context.
            if (database.IsFinance)
            {
                new AccountMappingSyncSourceCleanup(LazySourceContext.Value).Handle(
                    new AccountMappingSyncSourceCleanupCommand
                    {
                        DatabaseID = database.ID
                    }
                );
            }

            MasterEntities.EFDatabases.Remove(database);
            // Records which requestor deleted the database.
            this.AuditLogger.LogDatabaseDelete(this.AuthorisationRequestor, database);
        }

        public DatabaseStatus GetStatus(int databaseID)
        {
            // A missing database reports Deleted rather than returning null.
            return GetByID(databaseID)?.Status ?? DatabaseStatus.Deleted;
        }

        public Maybe<int> GetVersionID(int databaseID)
        {
            EFDatabase dbase = GetEntityByID(databaseID);

            return dbase.VersionID == null ? Maybe<int>.None : dbase.VersionID.Value;
        }

        protected override void MapEntityToModel(EFDatabase entity, Models.Database model)
        {
            base.MapEntityToModel(entity, model);
            // Falls back to a readiness check whenever the stored status string does not parse.
            model.Status = GetModelStatusFromEntity(entity.Status, entity.ID);

            // A null or unrecognised Type string becomes Default.
            if (Enum.TryParse(entity.Type, out Models.DatabaseType type))
            {
                model.Type = type;
            }
            else
            {
                model.Type = Models.DatabaseType.Default;
            }
        }

        /// <summary>
        /// For example, a stored "Restore" parses to Restore, while a null status becomes Normal if
        /// the SQL database is ready and Restore otherwise.
        /// </summary>
        public DatabaseStatus GetModelStatusFromEntity(string entityStatus, int entityId)
        {
            if (Enum.TryParse(entityStatus, out DatabaseStatus status))
            {
                return status;
            }

            return IsDatabaseReady(entityId) ? DatabaseStatus.Normal : DatabaseStatus.Restore;
        }

        /// <summary>
        /// Exposes the protected mapping to callers outside the class hierarchy.
        /// </summary>
        public void PublicMapModelToEntity(Models.Database model, EFDatabase entity)
        {
            MapModelToEntity(model, entity);
        }

        protected override void MapModelToEntity(Models.Database model, EFDatabase entity)
        {
            base.MapModelToEntity(model, entity);
            // A Default status is never stored; it is written as Restore.
            entity.Status = model.Status != DatabaseStatus.Default ? model.Status.ToString() : DatabaseStatus.Restore.ToString();
            entity.Type = model.Type.ToString();
        }

        /// <summary>
        /// Keyed by database ID only and never refreshed, so the first answer is reused by this
        /// instance even if readiness changes or a different user's sub-database would give another
        /// result.
        /// </summary>
        private ConcurrentDictionary<int, bool> ReadyDatabases { get; } = new ConcurrentDictionary<int, bool>();

        public bool IsDatabaseReady(int databaseID)
        {
            // GetOrAdd may run the factory more than once under concurrent calls, though only one
            // result is kept.
            return ReadyDatabases.GetOrAdd(databaseID, key => InnerIsDatabaseReady(databaseID));
        }

        private bool InnerIsDatabaseReady(int databaseID)
        {
            var databaseName = GetEntityByID(databaseID).Name;

            // When the requestor has a username and a user-database link with a non-blank
            // SubDatabaseName, readiness is checked against that sub-database instead of the main
            // database.
            if (!string.IsNullOrWhiteSpace(AuthorisationRequestor.Username))
            {
                var user = MasterEntities.EFUsers.SingleOrDefault(user => user.ID == AuthorisationRequestor.ID);
                var ud = user?.UserDatabases.SingleOrDefault(ud =>
                    ud.DatabaseID == databaseID && !string.IsNullOrWhiteSpace(ud.SubDatabaseName));

                if (ud != null)
                {
                    databaseName = ud.SubDatabaseName;
                }
            }

            return MasterSqlConnectionCache.WrappedSqlConnection.DorlavexDatabaseIsReady(databaseName);
        }

        private DatabaseType GetDatabaseType(EFDatabase entity)
        {
            return EntityTypeToModelType(entity.Type);
        }

        /// <summary>
        /// Static so it can be used without a repository; the comparison ignores case.
        /// </summary>
        public static DatabaseType EntityTypeToModelType(string type)
        {
            return DatabaseType.Finance.ToString().Equals(type, StringComparison.OrdinalIgnoreCase)
                ? DatabaseType.Finance
                : DatabaseType.Default;
        }

        /// <summary>
        /// Takes a raw int user ID and performs no authorisation check.
        /// </summary>
        public IEnumerable<DatabaseMini> GetAllForUser_Mini(int userID)
        {
            return MasterEntities.EFUserDatabases
                .Where(ud => ud.UserID == userID)
                .Select(ud => ud.Database)
                .SelectMiniEntityToModel();
        }

        private IEnumerable<Models.Database> FilteredEnrichedDatabaseModels(
            System.Linq.Expressions.Expression<Func<EFDatabase, bool>> predicate)
        {
            var efDatabases = DatabaseModelEnricher
                .FilteredEnrichedEfDatabases(predicate);

            // ToList materialises the models so that repeated enumeration does not query the
            // enricher again.
            return CreateModelsFromEntities(efDatabases).ToList();
        }

        /// <summary>
        /// Single throws when no row, or more than one row, has the ID.
        /// </summary>
        public DatabaseGuid GetGlobalIdFromId(DatabaseId id) =>
            DatabaseGuid.From(
                MasterEntities.EFDatabases
                .Where(u => u.ID == id.Value)
                .Select(u => u.GlobalID)
                .Single()
                );

        public DatabaseId GetIdFromGlobalId(DatabaseGuid globalId) =>
            DatabaseId.From(
                MasterEntities.EFDatabases
                .Where(u => u.GlobalID == globalId.Value)
                .Select(u => u.ID)
                .Single()
                );


        /// <summary>
        /// Both WithoutAuth variants simply delegate, because the underlying lookups perform no
        /// authorisation either.
        /// </summary>
        public DatabaseGuid WithoutAuth_GetGlobalIdFromId(DatabaseId id) => GetGlobalIdFromId(id);
        public DatabaseId WithoutAuth_GetIdFromGlobalId(DatabaseGuid globalId) => GetIdFromGlobalId(globalId);
    }
}
