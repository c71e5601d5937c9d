/*
 * Manages sync items. It creates, updates, clones and deletes item metadata in SyncEntities
 * together with each item's table or view in the sync SQL schema. It also runs the item sync
 * lifecycle: Sync_Start opens item and source logs, part files are uploaded, captured or patched,
 * and Sync_Process, Sync_End or Sync_Fail hand off to decorated command handlers that the
 * constructor assembles. Direct data loads (append, increment by date or key, snapshot) go through
 * a data load session and a list of load steps run in order. Items can also be exported as zipped
 * CSV files. Most changes end by setting build trigger flags on the databases that use the item,
 * found through a data lineage lookup. Entity changes are staged on the shared SyncEntities
 * context and persist only when SaveChanges runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using CsvHelper;
using CSharpFunctionalExtensions;
using Ionic.Zip;
using Newtonsoft.Json;
using NLog;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.BuiltDatabase;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Contexts.Item.Storage;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Entities;
using Dorlavex.Master.ETL.Interfacing.SqlEnrichment;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.Loggers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.RealTime;
using Dorlavex.Master.RealTime;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.SharedModels;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Item;
using Dorlavex.Sync.Processing.Item.ProcessItemCommand;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Events;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.Item.SyncEnd;
using Dorlavex.Sync.Server.Item.SyncFail;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Sync.Server.ItemData.Statistics;
using Dorlavex.Sync.Server.Services;
using Dorlavex.Sync.Server.Services.UpdateItem;
using Dorlavex.Sync.Server.Services.Validation;
using Shared;
using Shared.App.Session;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.EventBus;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.FilePatching;
using Shared.Hashing;
using Shared.Helpers;
using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Validation;
using Stream = System.IO.Stream;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// The constructor passes this instance both into StreamDataBuildContext and directly into
    /// RealTimeDataIngestor, so the ingestor calls back into this same context and shares its
    /// SyncEntities state and its lookup dictionary.
    /// </summary>
    internal class ItemContext : MasterEntityContext<ItemDto, EFItem>, IInternalItemContext, IItemContext
    {
        /// <summary>
        /// Schema name passed to GetColumnNames in GetSQLColumns; GetTableRef and the CRM mapping
        /// query write the [sync] prefix literally instead of using this constant.
        /// </summary>
        const string SYNC_SCHEMA = "sync";
        /// <summary>
        /// Message of the ArgumentException that Sync_Start throws when the item's status is
        /// already "Syncing".
        /// </summary>
        readonly string _itemAlreadySyncing = "Item is already syncing.";

        /// <summary>
        /// Class-wide NLog logger; it is only written to when the lineage lookup in
        /// GetAllDatabaseIDsForSyncItem fails and every database is used instead.
        /// </summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ItemContext(
            MasterContext master,
            IMasterContext masterContext,
            IMasterEntities masterEntities,
            IAuthorisationRequestor authorisationUser,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            ISystemSettingRepository systemSettingsRepository,
            IFeatureFlagRepository featureFlagRepository,
            ISyncFeatureFlagRepository syncFeatureFlagRepository,
            IItemRepository itemRepository,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            IMasterSqlConnectionFactory masterSqlConnectionFactory,
            IOrganisationProvider organisationProvider,
            ICustomPeriodTypeProvider customPeriodTypeProvider,
            IEventBus eventBus,
            IQueryPlanner queryPlanner,
            IDataLineageAPI dataLineageAPI,
            IRealTimeDatabaseUpdateCreator realTimeDatabaseUpdateCreator,
            ISyncSqlConnectionCache syncSqlConnectionCache,
            ISessionLogCache<EFItemLog> itemLogCache,
            ISettingValueRepository settingValueRepository,
            IDateTimeProvider dateTimeProvider,
            ISyncEntities syncEntities,
            IDatabaseMetadataProvider databaseMetadataProvider,
            IDatabaseRepository databaseRepository,
            ILogBuildContext logBuildContext,
            ISourceContext sourceContext,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            SyncItemForDataQueryFactory syncItemForDataQueryFactory,
            ILicenceSettingContext licenceSettingContext,
            ISolutionsRepository solutionsRepository,
            DataLoadSessionFactory dataLoadSessionFactory,
            ICoreDatabaseNames coreDatabaseNames,
            IInterimItemRepository interimItemRepository

        ) : base(master, syncEntities, authorisationUser)
        {
            MasterEntities = masterEntities;
            SystemSettingsRepository = systemSettingsRepository;
            FeatureFlagRepository = featureFlagRepository;
            SyncFeatureFlagRepository = syncFeatureFlagRepository;
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            ItemRepository = itemRepository;
            OrganisationProvider = organisationProvider;
            CustomPeriodTypeProvider = customPeriodTypeProvider;
            EventBus = eventBus;
            DataLineageApi = dataLineageAPI;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            ItemLogCache = itemLogCache;
            SettingValueRepository = settingValueRepository;
            SyncEntities = syncEntities;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            MasterSqlConnectionFactory = masterSqlConnectionFactory;
            QueryPlanner = queryPlanner;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            SyncItemForDataQueryFactory = syncItemForDataQueryFactory;
            SolutionsRepository = solutionsRepository;
            DataLoadSessionFactory = dataLoadSessionFactory;
            CoreDatabaseNames = coreDatabaseNames;
            InterimItemRepository = interimItemRepository;
            DatabaseRepository = databaseRepository;

            // The decorator chain runs from the outside in: the item ID is checked against the
            // requestor's authorisation first, then failures are reported as notifications, then
            // the work runs inside a SyncEntities unit of work, and only then does
            // ProcessSyncClientItemCommandHandler process the parts. Reordering these would change
            // whether unauthorised calls ever open a unit of work, and whether failures are
            // reported after the rollback.
            ProcessSyncClientItem = new CommandWithItemIDAuthorisationDecorator<ProcessSyncClientItemCommand>(
                syncEntities.EFItems,
                authorisationUser,
                new ProcessItemFailureNotificationDecorator(
                    syncEntities,
                    EventBus,
                    new CommandUnitOfWorkDecorator<ProcessSyncClientItemCommand, ISyncEntities>(
                        SyncEntities,
                        new ProcessSyncClientItemCommandHandler(
                            syncEntities.EFItems,
                            SystemSettingsRepository.DataCompressionType_SyncDBItemTables,
                            syncFeatureFlagRepository,
                            new SnapshotMomentCalculator(masterContext.User),
                            new Lazy<IItemProcessingPartsProvider>(() =>
                                {
                                    // The lambda defers building the processing parts provider
                                    // through Master.ItemStorageFactory until the handler first
                                    // asks for it, so constructing this context does not build
                                    // storage objects.
                                    return Master.ItemStorageFactory.CreateProcessingPartsProvider();
                                }),
                            new ItemLogShortCircuitEvaluator(syncSqlConnectionFactory),
                            new DataNormalizerFactory(true),
                            new DataLoadService(
                                SyncSqlConnectionCache,
                                EventBus,
                                new SnapshotPeriodCalculator(customPeriodTypeProvider)
                            ),
                            dataLoadSessionFactory
                        )
                    )
                )
            );

            // One read-only log repository over the shared item log cache is handed to every end
            // and fail handler below, so they all read the same cached session logs.
            var itemLogReadonlyRepository = new ItemLogReadonlyRepository(ItemLogCache);

            // Base end-of-sync handler. The unit of work wraps ItemSyncEndCommandHandler, and the
            // outer decorator sends the session-termination notification for this organisation's
            // subdomain through EventBus. It is used directly or wrapped further, depending on the
            // flag in the next statement.
            var itemSyncEndHandler = new ItemSessionTerminationNotificationDecorator<ItemSyncEndCommand>(
                new CommandUnitOfWorkDecorator<ItemSyncEndCommand, ISyncEntities>(syncEntities,
                            new ItemSyncEndCommandHandler(
                                EntityDBSet,
                                itemLogReadonlyRepository,
                                SyncSqlConnectionCache,
                                dateTimeProvider
                            )
                    ),
                EntityDBSet,
                itemLogReadonlyRepository,
                OrganisationProvider.Organisation.Subdomain,
                EventBus
            );

            // The Lazy reads Feature_PartFileVersioning only on the first Sync_End. When the flag
            // is on, unprocessed parts are cleaned up first and then part storage versions are
            // pruned using the per-item S3 versions setting. When it is off, the plain handler
            // runs. The choice is fixed for the lifetime of this context.
            ItemSyncEndHandler = new Lazy<ICommandHandler<ItemSyncEndCommand>>(() =>
                SyncFeatureFlagRepository.Feature_PartFileVersioning
                    ? (ICommandHandler<ItemSyncEndCommand>)new PartStorageCleanUpDecorator<ItemSyncEndCommand>(
                        new UnprocessedPartsCleanupDecorator<ItemSyncEndCommand>(
                            itemSyncEndHandler,
                            EntityDBSet,
                            itemLogReadonlyRepository,
                            Master.ItemStorageFactory
                        ),
                        EntityDBSet,
                        Master.ItemStorageFactory,
                        new SyncS3PartVersionsPerItemSetting(SettingValueRepository)
                    )
                    : itemSyncEndHandler
            );


            // A separate end handler chain for custom actions, built the same way as the base
            // chain but never wrapped with part cleanup decorators, whatever the feature flag
            // says.
            CustomActionsItemSyncEndHandler = new ItemSessionTerminationNotificationDecorator<ItemSyncEndCommand>(
                new CommandUnitOfWorkDecorator<ItemSyncEndCommand, ISyncEntities>(syncEntities,
                    new ItemSyncEndCommandHandler(
                        EntityDBSet,
                        itemLogReadonlyRepository,
                        SyncSqlConnectionCache,
                        dateTimeProvider
                    )
                ),
                EntityDBSet,
                itemLogReadonlyRepository,
                OrganisationProvider.Organisation.Subdomain,
                EventBus
            );


            // Base fail handler chain: unit of work around ItemSyncFailCommandHandler, with the
            // termination notification on the outside.
            var itemSyncFailHandler = new ItemSessionTerminationNotificationDecorator<ItemSyncFailCommand>(
                new CommandUnitOfWorkDecorator<ItemSyncFailCommand, ISyncEntities>(syncEntities,
                        new ItemSyncFailCommandHandler(
                            EntityDBSet,
                            itemLogReadonlyRepository,
                            dateTimeProvider
                        )
                ),
                EntityDBSet,
                itemLogReadonlyRepository,
                OrganisationProvider.Organisation.Subdomain,
                EventBus
            );

            // Unlike the end path, a failed sync under part file versioning only gets the part
            // storage clean-up decorator; there is no unprocessed-parts clean-up step.
            ItemSyncFailHandler = new Lazy<ICommandHandler<ItemSyncFailCommand>>(() =>
                SyncFeatureFlagRepository.Feature_PartFileVersioning
                    ? (ICommandHandler<ItemSyncFailCommand>)new PartStorageCleanUpDecorator<ItemSyncFailCommand>(
                        itemSyncFailHandler,
                        EntityDBSet,
                        Master.ItemStorageFactory,
                        new SyncS3PartVersionsPerItemSetting(SettingValueRepository)
                    )
                    : itemSyncFailHandler
            );


            // Fail handler for custom actions, with no part storage clean-up regardless of the
            // feature flag.
            CustomActionsItemSyncFailHandler = new ItemSessionTerminationNotificationDecorator<ItemSyncFailCommand>(
                new CommandUnitOfWorkDecorator<ItemSyncFailCommand, ISyncEntities>(syncEntities,
                    new ItemSyncFailCommandHandler(
                        EntityDBSet,
                        itemLogReadonlyRepository,
                        dateTimeProvider
                    )
                ),
                EntityDBSet,
                itemLogReadonlyRepository,
                OrganisationProvider.Organisation.Subdomain,
                EventBus
            );

            // Item updates are validated and applied by UpdateItemCommandHandler.
            // MaybeViewUpdatedDecorator receives NotifySyncViewUpdated as a callback, so a change
            // to a view can set SyncViewUpdated build triggers. All of this is committed as one
            // SyncEntities unit of work.
            UpdateSyncItem = new CommandUnitOfWorkDecorator<UpdateItemCommand, ISyncEntities>(
                syncEntities,
                new MaybeViewUpdatedDecorator(
                    new UpdateItemCommandHandler(syncEntities.EFItems, new ValidationChainBuilder()),
                    EntityDBSet,
                    SyncSqlConnectionCache,
                    SyncItemDatabaseObjectRepository,
                    NotifySyncViewUpdated
                )
            );

            // The real-time ingestor gets its own BuiltDatabaseService, fed by Master's factory
            // for new wrapped sync connections, so it does not share the cached sync connection
            // used elsewhere in this class.
            RealTimeDataIngestor = new RealTimeDataIngestor(
                SyncSqlConnectionFactory,
                SystemSettingsRepository,
                databaseRepository,
                databaseMetadataProvider,
                new BuiltDatabaseService(Master.GetNewWrappedSyncSqlConnection),
                itemRepository,
                new StreamDataBuildContext(
                    this,
                    itemRepository,
                    logBuildContext,
                    FeatureFlagRepository,
                    SystemSettingsRepository,
                    OrganisationProvider,
                    SyncSqlConnectionFactory,
                    MasterSqlConnectionFactory,
                    licenceSettingContext
                ),
                this,
                sourceContext,
                realTimeDatabaseUpdateCreator
            );
        }

        #region ADD LEGACY CONTROLLER METHODS BELOW HERE

        /// <summary>
        /// Exposed so that callers and Sync_Process run client item processing through the full
        /// authorisation, notification and unit-of-work chain built in the constructor.
        /// </summary>
        public ICommandHandler<ProcessSyncClientItemCommand> ProcessSyncClientItem { get; }

        public IRealTimeDataIngestor RealTimeDataIngestor { get; }
        public IItemRepository ItemRepository { get; }

        /// <summary>
        /// The two Lazy handlers pick their decorators from a feature flag on first use; the two
        /// custom-actions handlers are built eagerly and never carry part clean-up.
        /// </summary>
        ICommandHandler<ItemSyncEndCommand> CustomActionsItemSyncEndHandler { get; }
        Lazy<ICommandHandler<ItemSyncEndCommand>> ItemSyncEndHandler { get; }
        Lazy<ICommandHandler<ItemSyncFailCommand>> ItemSyncFailHandler { get; }
        ICommandHandler<ItemSyncFailCommand> CustomActionsItemSyncFailHandler { get; }
        IQueryPlanner QueryPlanner { get; }
        IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        IMasterEntities MasterEntities { get; }
        ISystemSettingRepository SystemSettingsRepository { get; }
        IFeatureFlagRepository FeatureFlagRepository { get; }
        ISyncFeatureFlagRepository SyncFeatureFlagRepository { get; }
        IOrganisationProvider OrganisationProvider { get; }
        ICustomPeriodTypeProvider CustomPeriodTypeProvider { get; }
        IEventBus EventBus { get; }
        IDataLineageAPI DataLineageApi { get; }
        ISyncSqlConnectionCache SyncSqlConnectionCache { get; }
        ISessionLogCache<EFItemLog> ItemLogCache { get; }
        ISettingValueRepository SettingValueRepository { get; }
        ISyncEntities SyncEntities { get; }
        IDatabaseRepository DatabaseRepository { get; }
        /// <summary>
        /// Decorated update handler used by Update; it commits its own unit of work, so Update
        /// makes no SaveChanges call.
        /// </summary>
        ICommandHandler<UpdateItemCommand> UpdateSyncItem { get; }
        IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }
        ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        SyncItemForDataQueryFactory SyncItemForDataQueryFactory { get; }
        ISolutionsRepository SolutionsRepository { get; }
        DataLoadSessionFactory DataLoadSessionFactory { get; }
        ICoreDatabaseNames CoreDatabaseNames { get; }
        IInterimItemRepository InterimItemRepository { get; }

        /// <summary>
        /// Copies an item under a new source name and item name. It creates the target source if it
        /// is missing, then creates the new item entity through Create (with all of Create's
        /// validation), and finally copies the rows. GetEntityByID supplies the original, so a
        /// missing ID fails before anything is created.
        /// </summary>
        public void Clone(int itemID, string sourceName, string itemName)
        {
            var originalItem = GetEntityByID(itemID);

            CreateNewSourceAndItemForClonedItem(originalItem.Source, originalItem.Type, sourceName, itemName);

            // The original's table name comes from the entity, while the target's is built from
            // the new source and item names. This is the same name Create's entity will map to,
            // provided ItemUtilities and the entity agree on the format.
            var originalItemTableRef = GetTableRef(originalItem.GetItemTableName());
            var targetItemTableRef = GetTableRef(ItemUtilities.GetItemTableName(sourceName, itemName));

            // SQL Server's SELECT INTO creates the target table from the source's columns and
            // copies all rows, including internal columns such as SyncRowNumber. It fails if the
            // target table already exists, and by then the new item entity has already been saved.
            Master.SyncSqlConnection.Run(
                "SELECT * INTO " +
                targetItemTableRef + " FROM " +
                originalItemTableRef
            );
        }

        /// <summary>
        /// Adds a new item. A view whose source is linked to a solution is refused, the model is
        /// validated (including the rule that item names are unique within the source), the entity
        /// is added, and the model receives the generated ID after saving. Finally a log entry is
        /// written with the organisation and the current user, if there is one.
        /// </summary>
        public void Create(ItemDto model)
        {
            ThrowIfModelIsViewAndSourceIsLinkedToSolution(model);

            new ValidationChainBuilder()
                .StartNew()
                .WithModelValidation(model)
                .With(new UniqueItemNameWithinSourceValidation(model, this.EntityDBSet))
                .Build()
                .ValidateAndThrow();

            // A null Type defaults to "Standard" before mapping, so stored items always carry a
            // type.
            if (model.Type == null)
            {
                model.Type = "Standard";
            }

            var entity = new EFItem();

            this.MapModelToEntity(model, entity);

            SyncEntities.EFItems.Add(entity);

            if (entity.IsView)
            {
                // Loads the item's source into the context before the underlying view is created,
                // so it is tracked for the repository call that follows.
                SyncEntities.EFSources.Find(entity.SourceID);
                this.SyncItemDatabaseObjectRepository.CreateUnderlyingView(entity.ID);
            }

            // Only this SaveChanges assigns entity.ID, so model.ID on the next line reflects the
            // database-generated key.
            SyncEntities.SaveChanges();

            model.ID = entity.ID;

            MasterLogger
                .LogSyncItem(model, OrganisationProvider.Organisation.ID, Master.User?.ID);
        }

        /// <summary>
        /// Removes one item. The solution guard runs first, then build triggers are set for the
        /// databases that depend on the item's SQL name, then the sync table or view is dropped,
        /// and then the entity row is deleted. Source part files are cleaned up unless
        /// skipPartFileCleanUp is true. The model is built before removal so the closing log entry
        /// can still describe the deleted item.
        /// </summary>
        public void Delete(int id, bool skipPartFileCleanUp = false)
        {
            var entity = GetEntityByID(id);

            var model = CreateModelFromEntity(entity);

            ThrowIfModelIsViewAndSourceIsLinkedToSolution(model);

            // The source ID is kept in a local before the entity is removed, because the clean-up
            // call after SaveChanges still needs it.
            var sourceID = entity.SourceID;
            // Triggers are set while the entity and its SQL object still exist, since the lineage
            // lookup is keyed on entity.ObjectName.
            NotifyDataItemDeleted(entity.ObjectName);

            SyncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(GetSyncObjectDeletionSQL(entity));

            SyncEntities.EFItems.Remove(entity);
            SyncEntities.SaveChanges();

            if (!skipPartFileCleanUp)
            {
                Master.Sources.CleanUpFileParts(sourceID);
            }

            MasterLogger
                .LogSyncItem(model, OrganisationProvider.Organisation.ID, Master.User?.ID, isDeleted: true);
        }

        /// <summary>
        /// Deletes each ID independently with the default part file clean-up. Failures are
        /// collected instead of stopping the loop. For example, with IDs 1, 2 and 3 where 2 fails,
        /// items 1 and 3 are deleted, PassCount is 2, FailCount is 1, and a BulkOperationException
        /// with one report is thrown at the end.
        /// </summary>
        public void Delete(List<int> ids)
        {
            var exception = new BulkOperationException();
            var passed = 0;
            var failed = 0;

            foreach (var id in ids)
            {
                try
                {
                    Delete(id);
                    passed++;
                }
                catch (Exception ex)
                {
                    // GetEntityIdentifier labels the report with the item's name, or with the ID
                    // as text when the entity can no longer be found.
                    exception.Add(ex, "Item", id.ToString(), GetEntityIdentifier(id));
                    failed++;
                }
            }

            exception.PassCount = passed;
            exception.FailCount = failed;

            // The exception is thrown only when at least one delete failed; an empty ID list or a
            // fully successful run returns normally.
            if (exception.Reports.Any())
            {
                throw exception;
            }
        }

        /// <summary>
        /// Joins items to the sources with the given name and checks for an item with the given
        /// name. This translates to one query, and names are compared as the database collation
        /// compares them.
        /// </summary>
        public bool DoesItemForSourceExist(string sourceName, string itemName)
        {
            return SyncEntities.EFItems
                .Join(
                    SyncEntities.EFSources
                        .Where(s => s.Name == sourceName),
                    i => i.SourceID,
                    s => s.ID,
                    (i, s) => i
                )
                .Any(i => i.Name == itemName);
        }

        /// <summary>
        /// Drops a column from the item's SQL table first, then removes the matching column
        /// metadata. If no metadata has that exact name, the SQL drop still stands and nothing is
        /// saved. If the SQL drop throws, the metadata is left untouched.
        /// </summary>
        public void DropColumn(int itemID, string columnName)
        {
            var entity = GetEntityByID(itemID);

            var tableRef = GetTableRef(entity.ObjectName);
            // Identifier.Create turns the user-supplied column name into an identifier before it
            // is placed in the ALTER TABLE text.
            var columnNameIdentifier = Identifier.Create(columnName);

            SyncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(
                "ALTER TABLE " + tableRef + " " +
                $"DROP COLUMN {columnNameIdentifier}"
            );

            // SingleOrDefault throws if more than one column metadata row carries the same name.
            var deletedCol = entity.Columns.SingleOrDefault(col => col.Name == columnName);
            if (deletedCol != null)
            {
                SyncEntities.Columns.Remove(deletedCol);
                SyncEntities.SaveChanges();
            }
        }

        [Obsolete("Inject and use IInterimItemRepository directly.")]
        public int? FindItemIDBySourceNameAndItemName(string sourceName, string itemName)
        {
            return InterimItemRepository.FindItemIDBySourceNameAndItemName(sourceName, itemName);
        }

        public IEnumerable<ItemDto> GetAll()
        {
            return CreateModelsFromEntities(SyncEntities.EFItems);
        }

        /// <summary>
        /// Selects the items whose log under the given source log has status "Failed". An item
        /// appears once per failed log row, because no de-duplication is applied.
        /// </summary>
        public IEnumerable<ItemDto> GetAllFailedForSourceLogID(int sourceLogID)
        {
            var entities = (from itemLog in SyncEntities.EFItemLogs
                    where itemLog.SourceLogID == sourceLogID && itemLog.Status == "Failed"
                    select itemLog.Item)
                .ToList();

            return CreateModelsFromEntities(entities);
        }

        [Obsolete("Inject and use IInterimItemRepository directly.")]
        public IEnumerable<ItemDto> GetAllForSource(int sourceID)
        {
            return InterimItemRepository.GetAllForSource(sourceID);
        }

        /// <summary>
        /// Returns one page of a source's items, optionally filtered by name. Sorting on IsView or
        /// IsSplitView cannot be passed to the database query. In that case the query runs with a
        /// fresh PageRequest, and the caller's original request is applied afterwards to the DTOs
        /// in memory.
        /// </summary>
        public PageResponse<ItemDto> GetAllForSource(int sourceID, PageRequest pageRequest, string search = null)
        {
            bool isUsingLegacySyncPath = false;
            var origPageRequest = pageRequest;
            if (new List<string> { "IsView", "IsSplitView" }.Contains(pageRequest.SortColumn,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                isUsingLegacySyncPath = true;
                pageRequest = new PageRequest();
            }

            // Base query restricted to the source; it stays an IQueryable so that search and
            // paging translate into SQL.
            var itemsForSource = SyncEntities.EFItems.Where(i => i.SourceID == sourceID);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // An asterisk acts as a wildcard. Each '*' becomes '%' and is matched with SQL
                // PATINDEX, which returns 0 when there is no match. For example, "Sal*" becomes
                // "Sal%": it matches "Sales" (PATINDEX returns 1) but not "PreSales", because the
                // pattern is anchored at the start. Without an asterisk, the name must equal the
                // search text exactly.
                if (search.Contains('*'))
                {
                    search = search.Replace('*', '%');
                    itemsForSource = itemsForSource
                        .Where(entity => SqlFunctions.PatIndex(search, entity.Name) > 0);
                }
                else
                {
                    itemsForSource = itemsForSource.Where(entity => entity.Name == search);
                }
            }

            // Query applies the page request and reports the count matching the filter through
            // totalRecords, and that count is returned whichever path is used.
            var itemEntities = Query(out var totalRecords, itemsForSource, pageRequest);

            IEnumerable<ItemDto> itemDtos = CreateModelsFromEntities(itemEntities);

            if (isUsingLegacySyncPath)
            {
                itemDtos = itemDtos.AsQueryable().ApplyPageRequest(origPageRequest);
            }

            return new PageResponse<ItemDto>(itemDtos, totalRecords);
        }

        /// <summary>
        /// Finds the source's items that any designed database uses. For each designed database,
        /// the latest project JSON is deserialised, the SQL names of the sync items it uses are
        /// collected, and the dependents the lineage API can find on a best-effort basis are added.
        /// Items are then kept when their ObjectName appears in that combined list.
        /// </summary>
        public IEnumerable<ItemDto> GetAllForSourceThatAreUsed(int sourceID)
        {
            var usedSqlNames = new List<string>();
            var sourceItems = SyncEntities.EFItems.Where(item => item.SourceID == sourceID).ToList();
            // ToList loads all databases before IsDesigned is tested, so the filter runs in memory
            // over every database row.
            var databases = MasterEntities.EFDatabases.ToList()
                .Where(d => d.IsDesigned);
            foreach (var database in databases)
            {
                var sqlNamesInUse = JsonConvert.DeserializeObject<Project>(database.LatestVersion.Project)
                    .SyncItemSqlNamesInUse()
                    .ToList();
                foreach (var sqlName in sqlNamesInUse)
                {
                    usedSqlNames.Add(sqlName);
                    usedSqlNames.AddRange(
                        // this is a best effort approach intended to
                        // improve the quality of data migration in
                        // C# projects. The design of the API to get
                        // dependent objects still counts on the best
                        // effort case, but here we want to have a best
                        // effort approach to getting dependents
                        DataLineageApi.GetAllDependentSqlNamesBestEffort(sqlName));
                }
            }

            // usedSqlNames can hold duplicates across databases, but Where visits each source item
            // once; Distinct then guards the result set.
            var items = sourceItems.Where(i => usedSqlNames.Contains(i.ObjectName));

            return CreateModelsFromEntities(items.Distinct());
        }

        /*
         * This method is a bit hacky, because the SyncRowNumber becomes a part of the query result.
         * Normally we won't query the internal columns, but in this case we need to.
         * In case anyone in the future needs to do this again, they might be better off extracting this method out
         * into the something like ItemReadRepository.
         */
        public DataTable GetAsDataTable(int itemID)
        {
            var dataTable = this.Master.SyncSqlConnection.DataTable(GetSqlForItemData(itemID));
            dataTable.Columns.Remove("SyncRowNumber");
            return dataTable;
        }

        [Obsolete("Inject and use IInterimItemRepository directly.")]
        public ItemDto GetByID(int id)
        {
            return InterimItemRepository.GetByID(id);
        }

        [Obsolete("Inject and use IInterimItemRepository directly.")]
        public ItemDto GetBySourceNameAndItemName(string sourceName, string itemName)
        {
            return InterimItemRepository.GetBySourceNameAndItemName(sourceName, itemName);
        }

        [Obsolete("Inject and use IInterimItemRepository directly.")]
        public ItemDto TryGetBySourceNameAndItemName(string sourceName, string itemName)
        {
            return InterimItemRepository.TryGetBySourceNameAndItemName(sourceName, itemName);
        }

        /// <summary>
        /// Copies each column entity into a new ColumnDto by matching property names. The result
        /// order is the order in which the Columns collection enumerates, and the list is empty
        /// when the item has no columns.
        /// </summary>
        public List<ColumnDto> GetColumns(int itemID)
        {
            var item = GetEntityByID(itemID);

            var columnResults = new List<ColumnDto>();

            foreach (var col in item.Columns.ToList())
            {
                var colDto = new ColumnDto();
                colDto.CopyProperties(col);
                columnResults.Add(colDto);
            }

            return columnResults;
        }

        /// <summary>
        /// Builds one data source per distinct combination of item ID, budget flag, budget split
        /// type and working-day calendar among the project's data items. For example, two data
        /// items with the same ID and identical settings collapse into one entry, while the same ID
        /// with a different budgetSplitType yields a second entry.
        /// </summary>
        public IReadOnlyDictionary<SyncItemKey, ISyncItemDataSource> GetAllDataSources(Project project)
        {
            var itemsInUse = project
                .GetDataItemsInUse()
                .GroupBy(di =>
                    new SyncItemKey(
                        di.id,
                        di.asBudgetItem,
                        di.budgetSplitType,
                        di.workingDayCalendarID
                    )
                );

            return itemsInUse.ToDictionary(
                g => g.Key,
                g => GetDataSource(g.Key)
            );
        }

        /// <summary>
        /// Memoises data sources in _syncItemLookup. The first request for a key builds a
        /// SyncItemForDataQuery and keeps its DataSource; later requests for an equal key return
        /// the stored instance. This depends on SyncItemKey having value equality.
        /// </summary>
        public ISyncItemDataSource GetDataSource(SyncItemKey key)
        {
            if (!_syncItemLookup.ContainsKey(key))
            {
                _syncItemLookup[key] = GetSyncItemForDataQueryByKey(key).DataSource;
            }
            return _syncItemLookup[key];
        }

        /// <summary>
        /// Entries are never removed, so each key's data source is built once for the lifetime of
        /// this context instance.
        /// </summary>
        readonly Dictionary<SyncItemKey, ISyncItemDataSource> _syncItemLookup = new Dictionary<SyncItemKey, ISyncItemDataSource>();

        internal SyncItemForDataQuery GetSyncItemForDataQueryByKey(SyncItemKey key)
        {
            return SyncItemForDataQueryFactory.Create(key.ID, key.AsBudgetItem, key.BudgetSplitType, key.WorkingDayCalendarID);
        }

        /// <summary>
        /// Lists the distinct values of a sync table column, each paired with whether it appears as
        /// a SyncItemLinkingCode in the CRM database's UserMapping rows for the given mapped item.
        /// The column, CRM database and table names are quoted as identifiers, and mappedItemID is
        /// an int, so it is written into the SQL as a number.
        /// </summary>
        public List<KeyValuePair<string, bool>> GetDistinctCRMMappingValues(int mappedItemID, string syncTableName, string columnName)
        {
            var result = new List<KeyValuePair<string, bool>>();

            var columnNameQuoted = columnName.QuoteIdentifier();
            var crmDatabaseNameQuoted = CoreDatabaseNames.CrmDatabaseName.QuoteIdentifier();
            var syncTableNameQuoted = syncTableName.QuoteIdentifier();

            var sql = $@"select
                            distinct {columnNameQuoted},
                            case when {columnNameQuoted} in
                            (
                                select [SyncItemLinkingCode]

                                from {crmDatabaseNameQuoted}.[dbo].[UserMapping]

                                where [MappedItemID] = {mappedItemID}
                            ) then cast(1 as bit) else cast (0 as bit) end IsMapped

                        from [sync].{syncTableNameQuoted}

                        order by {columnNameQuoted}";

            foreach (DataRow rowValue in Master.SyncSqlConnection.DataTable(sql).Rows)
            {
                // A SQL NULL arrives as DBNull, whose ToString is empty. Such rows, and rows with
                // an empty string, are therefore skipped by the check below, while the sort order
                // from the query is kept.
                var mappingValue = rowValue[0].ToString();
                var isMapped = (bool)rowValue[1];

                if (!string.IsNullOrEmpty(mappingValue))
                {
                    result.Add(new KeyValuePair<string, bool>(mappingValue, isMapped));
                }
            }

            return result;
        }

        public string GetPlaceholderReplacedTransformColumnExpression(string expression)
        {
            return Master.SubstitutePlaceholderString(expression);
        }

        /// <summary>
        /// Reads the live column names of the item's table in the sync schema, not the column
        /// metadata, and hides the internal SyncRowNumber column. Other internal columns are
        /// returned as they are.
        /// </summary>
        public IEnumerable<string> GetSQLColumns(int itemID)
        {
            var entity = GetEntityByID(itemID);
            var tableName = entity.GetItemTableName();
            var columnNames = SyncSqlConnectionCache.WrappedSqlConnection.GetColumnNames(tableName, SYNC_SCHEMA);

            return columnNames.Where(columnName => columnName != "SyncRowNumber");
        }

        public IList<ItemPartMetadata> ListParts(int itemID)
        {
            var entity = GetEntityByID(itemID);

            return Master.ItemStorageFactory.CreateSessionPartStorage(entity).ListParts();
        }

        /// <summary>
        /// Renames a column in the item's SQL table with sp_rename, then renames the matching
        /// metadata row if one exists. The old reference is qualified as [sync].[table].[column]
        /// and both values are passed as SQL parameters. The new name is given to sp_rename as
        /// plain text.
        /// </summary>
        public void RenameColumn(int itemID, string oldColumnName, string newColumnName)
        {
            var entity = GetEntityByID(itemID);

            var oldColumnRef = $"{GetTableRef(entity.ObjectName)}.{Identifier.Create(oldColumnName)}";

            SyncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(
                "EXEC sp_rename @oldColumnNameRef, @newColumnName",
                new SqlParameter("@oldColumnNameRef", oldColumnRef),
                new SqlParameter("@newColumnName", newColumnName)
            );

            var renamedCol = entity.Columns.SingleOrDefault(col => col.Name == oldColumnName);
            if (renamedCol != null)
            {
                renamedCol.Name = newColumnName;
                SyncEntities.SaveChanges();
            }
        }

        /// <summary>
        /// Rejects views whose source is linked to a solution, then runs the decorated update
        /// handler, which validates, saves and may set SyncViewUpdated triggers. It logs the change
        /// afterwards, so a failed update writes no log entry.
        /// </summary>
        public void Update(ItemDto model)
        {
            ThrowIfModelIsViewAndSourceIsLinkedToSolution(model);

            UpdateSyncItem.Handle(new UpdateItemCommand(model));

            MasterLogger.LogSyncItem(
                model,
                OrganisationProvider.Organisation.ID,
                Master.User?.ID
            );
        }

        /// <summary>
        /// Returns true when sys.objects holds a view with the item's object name; casting the
        /// count to bit turns any count of one or more into true. Single quotes in the name are
        /// doubled so the name fits inside the string literal. The check compares names only, not
        /// schemas.
        /// </summary>
        public bool IsSyncSplitView(EFItem entity)
        {
            var isSplitViewQuery =
                "select cast(count(*) as bit) from sys.objects " +
                $"where name = '{entity.ObjectName.DoubleSingleQuotes()}' and type = 'V'";

            return SyncSqlConnectionCache.WrappedSqlConnection.Boolean(
                isSplitViewQuery
            );
        }

        /// <summary>
        /// Only items flagged as views have SQL to plan; for any other item an
        /// InvalidOperationException is thrown before the planner is called.
        /// </summary>
        public IQueryPlan GetEstimatedQueryPlan(int itemId)
        {
            var viewEntity = GetEntityByID(itemId);

            if (!viewEntity.IsView)
            {
                throw new InvalidOperationException("Item is not a view.");
            }

            return QueryPlanner.Plan(viewEntity.SQL);
        }

        /// <summary>
        /// Column mappings can be updated only when both the item model and the source model allow
        /// it. FindEntityByID is used for both, so the caller must pass IDs that exist.
        /// </summary>
        public bool CanUpdateColumnMappings(int itemId, int sourceId)
        {
            var itemModel = CreateModelFromEntity(FindEntityByID(itemId));
            var sourceModel =
                Master.Sources.CreateModelFromEntity(Master.Sources.FindEntityByID(sourceId));

            return itemModel.CanUpdateColumnMappings && sourceModel.CanUpdateColumnMappings;
        }

        /// <summary>
        /// Folder of GNU tools under the application base directory, passed to
        /// FilePatchingUtilities when a part file is patched.
        /// </summary>
        static string GetGnuToolsPath()
        {
            return Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "bin",
                "Resources",
                "GnuTools"
            );
        }

        /// <summary>
        /// Builds "[sync].&lt;identifier&gt;". For example, a table name Orders becomes [sync]
        /// followed by Orders in whatever quoted form Identifier.Create produces.
        /// </summary>
        static string GetTableRef(string tableName)
        {
            return $"[sync].{Identifier.Create(tableName)}";
        }
        static void PatchFile(string filePath, string patchFilePath)
        {
            FilePatchingUtilities.PatchFile(filePath, patchFilePath, GetGnuToolsPath());
        }

        static string WriteMd5File(string filePath)
        {
            return MD5Utilities.WriteMd5File(filePath);
        }

        /// <summary>
        /// Returns the IDs of the databases that use any item referencing the given SQL name. If
        /// either the lineage lookup or the database lookup fails, the error is logged as a warning
        /// and every database from GetAll(false) is used, so build triggers err toward more
        /// rebuilds rather than none.
        /// </summary>
        IEnumerable<int> GetAllDatabaseIDsForSyncItem(string itemSqlName)
        {
            var databases =
                from report
                in DataLineageApi.GetAlltemsUsingSqlName(itemSqlName)
                    .Map(items => DatabaseRepository.GetAllDatabasesUsingItems(items))
                    .Finally(databasesResult =>
                    {
                        if (databasesResult.IsSuccess)
                            return databasesResult.Value;

                        else
                        {
                            Logger.Warn(databasesResult.Error);
                            return DatabaseRepository.GetAll(false);
                        }
                    })
                select report.ID;

            return databases;
        }

        /// <summary>
        /// Ensures the clone's target source exists, creating it by name when needed, then reloads
        /// it so its ID is known and creates the new item with the original's type through Create.
        /// </summary>
        void CreateNewSourceAndItemForClonedItem(EFSource oldItemSource, string itemType, string newSourceName, string newItemName)
        {
            if (!Master.Sources.DoesSourceExist(newSourceName))
            {
                Master.Sources.Create(new SourceDto { Name = newSourceName });
            }

            var sourceDTO = Master.Sources.GetByName(newSourceName);

            var itemDTO = new ItemDto
            {
                Type = itemType,
                Name = newItemName,
                SourceID = sourceDTO.ID
            };

            Create(itemDTO);
        }

        /// <summary>
        /// Selects every column of the item's table, internal columns included. GetAsDataTable and
        /// the CSV export strip those columns afterwards.
        /// </summary>
        string GetSqlForItemData(int itemID)
        {
            var entity = GetEntityByID(itemID);
            return $"SELECT * FROM {GetTableRef(entity.ObjectName)}";
        }

        /// <summary>
        /// Builds SQL that drops the item's object only when object_id finds it. It chooses DROP
        /// VIEW or DROP TABLE from the live sys.objects check, so deleting an item whose object is
        /// already gone does not fail.
        /// </summary>
        string GetSyncObjectDeletionSQL(EFItem entity)
        {
            var objType = IsSyncSplitView(entity) ? "view" : "table";
            var objName = entity.ObjectName.QuoteIdentifier();

            return $@"
                    if object_id('[sync].{objName.DoubleSingleQuotes()}') is not null
                        begin
                            drop {objType} [sync].{objName}
                        end";
        }

        /// <summary>
        /// Budget publishing can affect any database, so the BudgetIngested flag is set on all of
        /// them without a lineage lookup.
        /// </summary>
        public void NotifyPublishBudgetFinished()
        {
            NotifyBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.BudgetIngested);
        }

        public void NotifySnapshotUpdated()
        {
            NotifyBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.SnapshotUpdated);
        }


        /// <summary>
        /// Writes one CSV per item into the directory and zips them into a file named after the UTC
        /// time to the second, then deletes the CSVs. On any failure, the CSVs written so far and
        /// the zip are deleted and the exception is rethrown. Two calls in the same second build
        /// the same zip path.
        /// </summary>
        public string CreateZippedCSVFile(List<int> ids, string directory)
        {
            var csvPaths = new List<string>();

            var fileName = DateTime.UtcNow.ToString("yyyyMMddHHmmss") + ".zip";
            var zip = Path.Combine(directory, fileName);


            try
            {
                foreach (var id in ids)
                {
                    // CreateItemFile adds each path to csvPaths before writing, so a half-written
                    // file is still removed by the clean-up in the catch block.
                    CreateItemFile(directory, csvPaths, id);
                }
                ZipFiles(csvPaths, zip);
                Delete(csvPaths);
            }
            catch (Exception)
            {
                Delete(csvPaths);
                File.Delete(zip);
                throw;
            }

            return zip;
        }

        /** Useful when you want to read data from an item */
        public SqlDataReader GetDataReader(int id, SqlConnection syncSqlConnection)
        {
            var sql = GetSqlForItemData(id);
            var cmd = new SqlCommand(sql, syncSqlConnection);
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Sets the DataItemDeleted flag on the databases that the lineage lookup links to the
        /// item's SQL name.
        /// </summary>
        public void NotifyDataItemDeleted(string itemSqlName)
        {
            NotifyBuildTriggerForMultipleDatabases(itemSqlName, TriggerBuildFlagsEnum.DataItemDeleted);
        }

        /// <summary>
        /// Static overload on a list of file paths, distinct from Delete(List&lt;int&gt;) for item
        /// IDs; overload resolution picks it by the element type.
        /// </summary>
        private static void Delete(List<string> paths)
        {
            foreach (var path in paths)
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Each CSV is added at the root of the archive (empty directory path in the zip) and the
        /// archive is saved into the newly created file stream.
        /// </summary>
        private static void ZipFiles(List<string> csvPaths, string zipPath)
        {
            using (var zipFile = File.Create(zipPath))
            {
                using (var zip = new ZipFile())
                {
                    foreach (var csvPath in csvPaths)
                    {
                        zip.AddFile(csvPath, "");
                    }
                    zip.Save(zipFile);
                }
            }
        }

        /// <summary>
        /// Callback handed to MaybeViewUpdatedDecorator in the constructor; it flags the databases
        /// that depend on the updated view.
        /// </summary>
        void NotifySyncViewUpdated(string syncViewName)
        {
            NotifyBuildTriggerForMultipleDatabases(syncViewName, TriggerBuildFlagsEnum.SyncViewUpdated);
        }

        void NotifyDataItemsModifiedBySync(string itemSqlName)
        {
            NotifyBuildTriggerForMultipleDatabases(itemSqlName, TriggerBuildFlagsEnum.DataItemsModifiedBySync);
        }

        /// <summary>
        /// Every item-level notification goes through here: the database IDs are resolved through
        /// lineage, with all databases as the fallback on error, and the given trigger flag is set
        /// on each.
        /// </summary>
        void NotifyBuildTriggerForMultipleDatabases(string itemSqlName, TriggerBuildFlagsEnum triggerBuildFlag)
        {
            var allRelevantDatabases = GetAllDatabaseIDsForSyncItem(itemSqlName);
            DatabaseBuildFlagManager
                .SetBuildTriggerForMultipleDatabases(allRelevantDatabases, triggerBuildFlag);
        }

        void NotifyBuildTriggerForAllDatabases(TriggerBuildFlagsEnum triggerBuildFlag)
        {
            DatabaseBuildFlagManager
                .SetBuildTriggerForAllDatabases(triggerBuildFlag);
        }

        /// <summary>
        /// Exports one item to "&lt;source name&gt;_&lt;item name&gt;.csv" in the directory,
        /// creating the directory if needed and deleting any file of that name first. The header
        /// and rows leave out SyncRowNumber and DorlavexSyncPartFileIndex.
        /// </summary>
        private void CreateItemFile(string directory, List<string> csvPaths, int id)
        {
            var itemDTO = GetByID(id);

            var fileName = this.Master.Sources.GetByID(itemDTO.SourceID).Name + "_" + itemDTO.Name + ".csv";

            var fullName = Path.Combine(directory, fileName);

            csvPaths.Add(fullName);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.Delete(fullName);

            // Note: Creating a new sql connection here because
            //       otherwise session is left open if you cancel
            //       export request midway through
            using (var sqlConnection = new SqlConnection(Master.SyncConnectionString))
            {
                // The dedicated connection is disposed at the end of the using block, whether the
                // export finishes or throws.
                sqlConnection.Open();

                using (var reader = this.GetDataReader(id, sqlConnection))
                using (var sw = File.Create(fullName))
                using (var textWriter = new StreamWriter(sw))
                {
                    textWriter.AutoFlush = true;

                    using (var csvWriter = new CsvWriter(textWriter))
                    {
                        // In a SqlDataReader schema table the first column is ColumnName, so
                        // Rows[i][0] yields the name of result column i. The ordinals of skipped
                        // columns are recorded so the data loop can skip the same positions.
                        var schemaTable = reader.GetSchemaTable();
                        var rowsToRemove = new List<int>();

                        // columns of interest
                        for (int i = 0; i < schemaTable.Rows.Count; i++)
                        {
                            var columnName = schemaTable.Rows[i][0].ToString();
                            if (columnName == "SyncRowNumber" ||
                                columnName == "DorlavexSyncPartFileIndex")
                            {
                                rowsToRemove.Add(i);
                                continue;
                            }

                            csvWriter.WriteField(columnName);
                        }
                        csvWriter.NextRecord();

                        // data
                        while (reader.Read())
                        {
                            var record = (IDataRecord)reader;

                            for (int i = 0; i < record.FieldCount; i++)
                            {
                                // rowsToRemove holds ordinals taken from the schema table, which
                                // line up with the reader's field indexes. For example, if
                                // SyncRowNumber is at ordinal 0, field 0 of every row is left out.
                                if (!rowsToRemove.Contains(i))
                                {
                                    var fieldValue = reader.GetValue(i);
                                    // Dates are written as "yyyy-MM-dd HH:mm:ss", so fractional
                                    // seconds are dropped from the export. Other values go to
                                    // CsvHelper unchanged.
                                    if (fieldValue is DateTime)
                                    {
                                        fieldValue = ((DateTime)fieldValue).ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                    csvWriter.WriteField(fieldValue);
                                }
                            }

                            csvWriter.NextRecord();
                        }

                        reader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Used for bulk-delete reports; it falls back to the numeric ID when the item cannot be
        /// found.
        /// </summary>
        string GetEntityIdentifier(int id)
        {
            var item = FindEntityByID(id);
            return item != null ? item.Name : id.ToString();
        }

        /// <summary>
        /// Hands the records to the real-time ingestor and then sets RealTimeDataIngested triggers
        /// for the databases that use the item. The ingestion result is returned unchanged.
        /// </summary>
        public RealTimeUpdateResult AddRealTimeRecords(
            int itemID,
            ItemData itemData)
        {
            var result = RealTimeDataIngestor.Accept(itemID, itemData);

            var item = SyncEntities.EFItems.Find(itemID);

            NotifyRealTimeRecordsAdded(item.ObjectName);

            return result;
        }

        /// <summary>
        /// Stores a part from a byte array at its file system path. If a file is already there, it
        /// is deleted and rewritten and the part is flagged LatestSyncReplaced; otherwise the part
        /// is flagged LatestSyncNew. An MD5 file is then written beside it, and the part row is
        /// saved, including a newly created one. DataItemsModifiedBySync triggers are set only if
        /// the item still exists after saving.
        /// </summary>
        public void CaptureFilePart(int itemID, int partIndex, byte[] content)
        {
            var partPath = GetPartFilePath(itemID, partIndex);
            var fileExists = File.Exists(partPath);

            // Existence is checked before GetOrCreatePart, so the flags describe the file system
            // state before this write.
            var part = GetOrCreatePart(itemID, partIndex);

            if (fileExists)
            {
                var partFile = new FileInfo(partPath);
                partFile.Delete();

                File.WriteAllBytes(partPath, content);

                part.LatestSyncReplaced = true;
            }
            else
            {
                File.WriteAllBytes(partPath, content);
                part.LatestSyncNew = true;
            }

            WriteMd5File(partPath);

            SyncEntities.SaveChanges();
            var updatedItem = SyncEntities.EFItems.Find(itemID);
            if (updatedItem == null)
                return;

            NotifyDataItemsModifiedBySync(updatedItem.ObjectName);
        }

        /// <summary>
        /// Same as the byte overload, except that the incoming file is moved into place rather than
        /// written. MoveOrReplace is used when a part file already exists, and a plain MoveTo
        /// otherwise. The source file at filePath no longer exists after a successful call.
        /// </summary>
        public void CaptureFilePart(int itemID, int partIndex, string filePath)
        {
            var partPath = GetPartFilePath(itemID, partIndex);
            var fileExists = File.Exists(partPath);

            var part = GetOrCreatePart(itemID, partIndex);

            if (fileExists)
            {
                new FileInfo(filePath).MoveOrReplace(partPath);

                part.LatestSyncReplaced = true;
            }
            else
            {
                new FileInfo(filePath).MoveTo(partPath);
                part.LatestSyncNew = true;
            }

            WriteMd5File(partPath);

            SyncEntities.SaveChanges();
            var updatedItem = SyncEntities.EFItems.Find(itemID);
            NotifyDataItemsModifiedBySync(updatedItem.ObjectName);
        }

        /// <summary>
        /// Deletes one part from session storage first, then removes its row if one exists. A
        /// missing row is not an error, so a part present only in storage is still removed.
        /// </summary>
        public void DeletePart(int itemID, int partIndex)
        {
            var item = GetEntityByID(itemID);

            Master.ItemStorageFactory.CreateSessionPartStorage(item).DeletePart(partIndex);

            var part = GetPart(itemID, partIndex);

            if (part != null)
            {
                SyncEntities.EFParts.Remove(part);
                SyncEntities.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes all of the item's parts from storage. The row removals are only staged on
        /// SyncEntities and are written by the next SaveChanges on that context.
        /// </summary>
        public void DeleteParts(int itemID)
        {
            var item = GetEntityByID(itemID);

            Master.ItemStorageFactory.CreateSessionPartStorage(item).DeleteParts();

            var partToBeDeleted = SyncEntities.EFParts.Where(p => p.ItemID == itemID);
            SyncEntities.EFParts.RemoveRange(partToBeDeleted);
        }

        /// <summary>
        /// Adds up the sizes of the parts listed for the item's CurrentPartsVersion. An item with
        /// no listed parts returns 0, because the sum of an empty sequence is 0.
        /// </summary>
        public long GetItemSizeInBytes(int itemID)
        {
            var item = GetEntityByID(itemID);

            return Master.ItemStorageFactory.CreateProcessingPartsProvider().ListParts(item, item.CurrentPartsVersion).Sum(info => info.Size);
        }

        public bool IsRealTimeItem(int itemID)
        {
            return GetByID(itemID).IncrementalProcessType == "RealTime";
        }

        /// <summary>
        /// Takes the finished log with the latest EndDate and reports its row and column counts,
        /// its duration and its EndDate. For example, a start of 10:00:00 and an end of 10:00:02.5
        /// give a DurationMs of 2500. With no finished log, every field is null; with a null
        /// EndDate, only the duration is null.
        /// </summary>
        public LatestFinishedItemLogCounters GetLastestFinishedLogCountersForItemId(int itemID)
        {
            var latestFinishedItemLog = SyncEntities.EFItemLogs
                .Where(il => (il.ItemID == itemID) && (il.Status == "Finished"))
                .OrderByDescending(il => il.EndDate)
                .Select(il => new { il.RowCount, il.ColumnCount, il.EndDate, il.StartDate })
                .FirstOrDefault();

            TimeSpan? duration =
                (latestFinishedItemLog?.EndDate != null)
                    ? latestFinishedItemLog.EndDate.Value - latestFinishedItemLog.StartDate
                    : (TimeSpan?)null;

            return new LatestFinishedItemLogCounters
            {
                ColumnCount = latestFinishedItemLog?.ColumnCount,
                RowCount = latestFinishedItemLog?.RowCount,
                DurationMs = duration?.TotalMilliseconds,
                EndDate = latestFinishedItemLog?.EndDate
            };
        }

        /// <summary>
        /// Reading Value on first use picks the handler chain for the part file versioning flag.
        /// Only the request's warning count is passed to the command.
        /// </summary>
        public void Sync_End(int itemID, ItemEndRequest request)
        {
            ItemSyncEndHandler.Value.Handle(TerminationCommandFactory.CreateItemSyncEndCommandForClassicProcessing(itemID, request.WarningCount));
        }

        /// <summary>
        /// Ends a session without the part clean-up decorators, so storage versions are not pruned
        /// on this path.
        /// </summary>
        public void Sync_End_CustomActions(int itemID, int? warningCount)
        {
            CustomActionsItemSyncEndHandler.Handle(
                TerminationCommandFactory.CreateItemSyncEndCommandForClassicProcessing(itemID, warningCount)
            );
        }

        public void Sync_Fail(int itemID, ItemFailRequest request)
        {
            Sync_Fail(itemID, request.Message);
        }

        /// <summary>
        /// Fails the current session through the lazily chosen chain, which prunes part storage
        /// versions when part file versioning is on.
        /// </summary>
        public void Sync_Fail(int itemID, string message)
        {
            ItemSyncFailHandler.Value.Handle(TerminationCommandFactory.CreateItemSyncFailCommandForClassicProcessing(itemID, message));
        }

        public void Sync_Fail_CustomActions(int itemID, string message)
        {
            CustomActionsItemSyncFailHandler.Handle(TerminationCommandFactory.CreateItemSyncFailCommandForClassicProcessing(itemID, message));
        }

        /** Called when all the files of an item have been uploaded. */
        public void Sync_OnPartFilesUploadEnd(int itemID)
        {
            var item = ItemRepository.GetByID(itemID);

            Master.ItemStorageFactory.CreateSessionPartStorage(item).SyncUploadEnd();

            SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Starts an item sync session. It refuses when the item is already "Syncing", marks the
        /// source, the source log and the item as syncing, and adds a new item log. With an upload
        /// strategy, it also opens an item upload session. It prepares part storage when part files
        /// are used, and finally broadcasts the status change.
        /// </summary>
        public void Sync_Start(
            int itemID,
            string initiatedBy,
            bool isUsingPartFiles = true,
            SyncProcessingStrategy syncProcessingStrategy = SyncProcessingStrategy.None
        )
        {
            var itemSyncStartTime = DateTime.UtcNow;
            const string syncItemInProgressSyncStatus = "Syncing";

            var item = GetEntityByID(itemID);

            if (item.Status == syncItemInProgressSyncStatus)
            {
                throw new ArgumentException(_itemAlreadySyncing, nameof(itemID));
            }

            var source = item.Source;
            source.Status = syncItemInProgressSyncStatus;
            source.SyncInitiatedBy = initiatedBy;

            // With the default strategy None, a missing syncing source session is created
            // server-side. Any other strategy requires one to exist already and throws otherwise.
            var sourceSessionMaybe = Master.Sources.GetLatestSyncingSourceLog(source.ID);

            if (sourceSessionMaybe.HasNoValue && syncProcessingStrategy != SyncProcessingStrategy.None)
            {
                throw new InvalidOperationException($"Unable to start an item session without a syncing source session.");
            }

            var syncingSourceLog = sourceSessionMaybe.GetValueOrDefault(() => Master.Sources.CreateServerSideInitiatedSourceSession(source));

            syncingSourceLog.Status = syncItemInProgressSyncStatus;
            item.Status = syncItemInProgressSyncStatus;

            var itemLog = new EFItemLog
            {
                Item = item,
                SourceLog = syncingSourceLog,
                StartDate = itemSyncStartTime,
                Status = syncItemInProgressSyncStatus
            };

            SyncEntities.EFItemLogs.Add(itemLog);
            // The item log must be saved here so that itemLog.ID exists for the upload session row
            // below. The cache is invalidated so that GetLatestLogForEntity sees this new log
            // during the session.
            SyncEntities.SaveChanges();
            ItemLogCache.Invalidate();

            // An upload strategy needs an open upload session on the source log. A null session,
            // or one that has reached an end state, throws; the item log saved above is kept.
            if (syncProcessingStrategy != SyncProcessingStrategy.None)
            {
                if (syncingSourceLog.UploadSession == null)
                {
                    throw new InvalidOperationException($"The upload session for source {syncingSourceLog.SourceID} sourceLog {syncingSourceLog.ID} cannot be found.");
                }

                if (syncingSourceLog.UploadSession.IsEndStated())
                {
                    throw new InvalidOperationException($"Upload session {syncingSourceLog.UploadSession.ID} for source {syncingSourceLog.SourceID} sourceLog {syncingSourceLog.ID} is no longer open.");
                }

                var itemSession = new EFItemUploadSession()
                {
                    ItemID = itemID,
                    StartTime = itemSyncStartTime,
                    Status = "Open",
                    ItemLogID = itemLog.ID,
                    UploadSession = syncingSourceLog.UploadSession
                };
                SyncEntities.ItemUploadSessions.Add(itemSession);
                SyncEntities.SaveChanges();
            }

            // Storage preparation runs after the logs are saved, and its own changes are saved
            // separately.
            if (isUsingPartFiles)
            {
                Master.ItemStorageFactory.CreateSessionPartStorage(item).Prepare();
                SyncEntities.SaveChanges();
            }


            Master.EventBus.Notify(new SyncItemStatusChangedEvent
            {
                Subdomain = OrganisationProvider.Organisation.Subdomain_,
                SourceID = source.ID,
                ItemID = itemID,
                Status = syncItemInProgressSyncStatus
            });
        }

        /// <summary>
        /// Applies a patch file to an existing part with the GNU tools, rewrites the part's MD5
        /// file, flags the part as patched and deletes the patch file. On any failure, the part is
        /// flagged LatestSyncPatchFailed, that flag is saved, the exception is rethrown, and the
        /// patch file stays on disk.
        /// </summary>
        public void UpdateFilePart(int itemID, int partIndex, string patchFilePath)
        {
            var partPath = GetPartFilePath(itemID, partIndex);

            var part = GetOrCreatePart(itemID, partIndex);
            try
            {
                PatchFile(partPath, patchFilePath);
                WriteMd5File(partPath);

                part.LatestSyncPatched = true;
                SyncEntities.SaveChanges();

                File.Delete(patchFilePath);
            }
            catch (Exception)
            {
                part.LatestSyncPatchFailed = true;
                SyncEntities.SaveChanges();
                throw;
            }
        }

        /// <summary>
        /// Stores an uploaded part through session storage and flags it as new or replaced, based
        /// on whether a file existed before the store. When an upload strategy is in use, the
        /// finally block always records an upload event for the item's current upload session,
        /// marked "Failed" or "Success". Build triggers are set only when the store succeeded,
        /// because a failure rethrows before the last line.
        /// </summary>
        public void UploadPart(int itemID, int partIndex, Stream partData, FileType fileType = FileType.Unknown, SyncProcessingStrategy syncProcessingStrategy = SyncProcessingStrategy.None)
        {
            var uploadStartTime = DateTime.UtcNow;
            var item = GetEntityByID(itemID);
            var storage = Master.ItemStorageFactory.CreateSessionPartStorage(item);

            var requestIsErrored = false;
            try
            {
                // Existence is checked before StorePart writes the file; checking afterwards would
                // always report the part as existing.
                var isNewFile = !storage.DoesFileExistForPart(partIndex);

                storage.StorePart(partIndex, partData, fileType);

                var part = GetOrCreatePart(itemID, partIndex);

                part.LatestSyncNew = isNewFile;
                part.LatestSyncReplaced = !isNewFile;

                SyncEntities.SaveChanges();
            }
            catch (Exception)
            {
                requestIsErrored = true;
                throw;
            }
            finally
            {
                if (syncProcessingStrategy != SyncProcessingStrategy.None)
                {
                    var itemSession = GetItemUploadSession(item);

                    var uploadEvent = new EFUploadSessionEvent
                    {
                        ItemUploadSession = itemSession,
                        PartIndex = partIndex,
                        Operation = HttpMethod.Put.ToString(),
                        StartTime = uploadStartTime,
                        Status = requestIsErrored ? "Failed" : "Success",
                        EndTime = DateTime.UtcNow
                    };

                    SyncEntities.UploadSessionEvents.Add(uploadEvent);
                    SyncEntities.SaveChanges();
                }
            }
            NotifyDataItemsModifiedBySync(item.ObjectName);
        }

        void NotifyRealTimeRecordsAdded(string itemSqlName)
        {
            NotifyBuildTriggerForMultipleDatabases(itemSqlName, TriggerBuildFlagsEnum.RealTimeDataIngested);
        }

        /// <summary>
        /// Returns the tracked part row, or adds a new one to SyncEntities. A new row is not saved
        /// here: the caller's SaveChanges persists it together with its flags.
        /// </summary>
        EFPart GetOrCreatePart(int itemID, int partIndex)
        {
            var part = GetPart(itemID, partIndex);

            if (part == null)
            {
                part = new EFPart
                {
                    ItemID = itemID,
                    Index = partIndex
                };

                SyncEntities.EFParts.Add(part);
            }

            return part;
        }

        /// <summary>
        /// SingleOrDefault throws if more than one part row shares the item and index.
        /// </summary>
        EFPart GetPart(int itemID, int partIndex)
        {
            return
                SyncEntities.EFParts.SingleOrDefault(p => p.ItemID == itemID && p.Index == partIndex);
        }

        /// <summary>
        /// Builds the file system path of a part as "&lt;current directory for the
        /// source&gt;/&lt;item name&gt;.&lt;index&gt;.psv". For example, item Orders, part 3 gives
        /// Orders.3.psv. The cast throws InvalidCastException if the storage factory returns
        /// anything other than FSItemSessionPartStorage.
        /// </summary>
        string GetPartFilePath(int itemID, int partIndex)
        {
            var itemSource = GetEntityByID(itemID);

            var fileSystemItemStorage = (FSItemSessionPartStorage)Master.ItemStorageFactory.CreateSessionPartStorage(itemSource);

            var directory = fileSystemItemStorage.GetCurrentDirectoryPath(itemSource.Source.Name);

            var filename = $"{itemSource.Name}.{partIndex}.psv";

            return Path.Combine(directory, filename);
        }


        /// <summary>
        /// Finds the upload session tied to the item's latest cached log. It throws when there is
        /// no log, or when no session row references that log; a second match makes SingleOrDefault
        /// throw.
        /// </summary>
        EFItemUploadSession GetItemUploadSession(EFItem item)
        {
            var itemLog = ItemLogCache.GetLatestLogForEntity(item.ID);

            if (itemLog == null)
            {
                throw new InvalidOperationException($"No item log found for item {item.ID}");
            }

            var uploadSession = SyncEntities.ItemUploadSessions.SingleOrDefault(session => session.ItemLogID == itemLog.ID);

            if (uploadSession == null)
            {
                throw new InvalidOperationException($"No item upload session found for item {item.ID}");
            }

            return uploadSession;
        }

        /// <summary>
        /// A non-null SQL marks the model as a view. Views cannot be created, updated or deleted
        /// when their source belongs to a solution, and NotAuthorisedException carries the
        /// localised message.
        /// </summary>
        void ThrowIfModelIsViewAndSourceIsLinkedToSolution(ItemDto model)
        {
            if (model.SQL != null && SolutionsRepository.HasLinkedSolutions((SyncSourceId)model.SourceID))
            {
                throw new NotAuthorisedException(LanguageResources.Language.SourceIsPartOfASolution);
            }
        }
        #endregion

        /// <summary>
        /// Appends the table's rows to the item's SQL table. Session columns are derived from the
        /// DataTable, a data load session supplies the item table definition, and the current
        /// maximum SyncRowNumber is read so the load steps can continue numbering from it. The bulk
        /// insert is passed in as a lambda that one of the generated steps runs, so it happens in
        /// the order the steps define. A separate connection is used when one is given; otherwise
        /// the master's sync connection is used.
        /// </summary>
        public void AppendData(
            int itemID,
            DataTable dataTable,
            bool willDataBeModifiedOutsideApi,
            bool pruneInvalidColumns = false,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            var item = GetEntityByID(itemID);

            if (pruneInvalidColumns)
            {
                PruneInvalidDataTableColumns(dataTable);
            }

            // Session columns are taken from the incoming DataTable, so pruning must happen before
            // this call for removed columns to stay out of the table definition.
            var sessionColumns = GetSessionColumns(item, dataTable, willDataBeModifiedOutsideApi);
            var session = CreateDataLoadSession(item, sessionColumns);

            var wrappedDBConnection = separateWrappedConnection ?? Master.GetWrappedSyncConnection();

            var maxSyncRowNumber =
                new MaxSyncRowNumberQuery(session.ItemTableDef.TableName, wrappedDBConnection)
                    .TryGetValue();

            var steps = SyncAPILoadSteps.CreateForAppendData(
                wrappedDBConnection,
                item,
                session.ItemTableDef,
                () => BulkDbOperations.BulkInsert(wrappedDBConnection, dataTable, session.ItemTableDef),
                maxSyncRowNumber
            );

            foreach (var step in steps)
            {
                step.Execute();
            }
        }

        public void AppendData<T>(
            int itemID,
            IEnumerable<T> objects,
            bool willDataBeModifiedOutsideApi,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            // The generic overload converts the objects to a DataTable and never prunes columns.
            AppendData(itemID, objects.ToDataTable(), willDataBeModifiedOutsideApi, separateWrappedConnection: separateWrappedConnection);
        }

        /// <summary>
        /// Drops the item's table or view if present, instead of deleting rows; a later load
        /// recreates it through the data load session.
        /// </summary>
        public void ClearData(
            int itemID,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            var item = GetEntityByID(itemID);

            var wrappedDBConnection = separateWrappedConnection ?? Master.GetWrappedSyncConnection();

            wrappedDBConnection.ExecuteSqlCommand(GetSyncObjectDeletionSQL(item));
        }

        public void IncrementDataByDate<T>(
            int itemID,
            IEnumerable<T> objects,
            string incrementalDataColumnName,
            bool willDataBeModifiedOutsideApi,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            IncrementDataByDate(itemID, objects.ToDataTable(), incrementalDataColumnName, willDataBeModifiedOutsideApi, separateWrappedConnection: separateWrappedConnection);
        }

        /// <summary>
        /// Loads data incrementally by date. The item is switched to "ByDate" with the given column
        /// as its only incremental column. The column is checked on the DataTable and on the item,
        /// and the load steps receive the column's minimum date. For example, if the rows span from
        /// the 3rd to the 5th of a month, the 3rd is passed as the starting point.
        /// </summary>
        public void IncrementDataByDate(
            int itemID,
            DataTable dataTable,
            string incrementalDataColumnName,
            bool willDataBeModifiedOutsideApi,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            var item = GetEntityByID(itemID);

            item.IncrementalProcessType = "ByDate";

            // Validation runs before anything is written to SQL, so a missing, non-DateTime or
            // empty-valued column stops the load early. The item's incremental settings have
            // already been changed on the tracked entity at this point.
            ValidateIncrementalDataColumnForDataTableForByDate(dataTable, item.Name, incrementalDataColumnName);

            item.SetIncrementalDataColumnNames(new List<string> { incrementalDataColumnName });

            var sessionColumns = GetSessionColumns(item, dataTable, willDataBeModifiedOutsideApi);
            var session = CreateDataLoadSession(item, sessionColumns);

            TableUtilities.ValidateIncrementalDataColumns(item);

            var wrappedDBConnection = separateWrappedConnection ?? Master.GetWrappedSyncConnection();

            var maxSyncRowNumber =
                new MaxSyncRowNumberQuery(session.ItemTableDef.TableName, wrappedDBConnection)
                    .TryGetValue();

            // Compute quotes the column name in grave accents, which is why names containing one
            // are rejected first. An empty table makes Compute return DBNull, and the DateTime
            // cast then throws InvalidCastException.
            var steps = SyncAPILoadSteps.CreateForIncrementByDate(
                wrappedDBConnection,
                item,
                session.ItemTableDef,
                () => BulkDbOperations.BulkInsert(wrappedDBConnection, dataTable, session.ItemTableDef),
                maxSyncRowNumber,
                (DateTime)dataTable.Compute($"MIN(`{incrementalDataColumnName}`)", null)
            );

            foreach (var step in steps)
            {
                step.Execute();
            }
        }

        public void IncrementDataByKey<T>(
            int itemID,
            IEnumerable<T> objects,
            List<string> incrementalDataColumns,
            bool willDataBeModifiedOutsideApi,
            bool pruneInvalidColumns = false,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            IncrementDataByKey(
                itemID,
                objects.ToDataTable(),
                incrementalDataColumns,
                willDataBeModifiedOutsideApi,
                pruneInvalidColumns,
                separateWrappedConnection
            );
        }

        /// <summary>
        /// Loads data incrementally by key. The item is switched to "ByKey" with the given key
        /// columns, rows are bulk inserted into the session's temporary table, and a generated step
        /// merges that table into the item table. The indexing feature flag is read once at the
        /// start and used for the load steps.
        /// </summary>
        public void IncrementDataByKey(
            int itemID,
            DataTable dataTable,
            List<string> incrementalDataColumnNames,
            bool willDataBeModifiedOutsideApi,
            bool pruneInvalidColumns = false,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            var incrementalByKeyIndexingIsEnabled = SyncFeatureFlagRepository.Feature_IncrementalByKeyIndexing;

            var item = GetEntityByID(itemID);

            item.IncrementalProcessType = "ByKey";

            if (pruneInvalidColumns)
            {
                PruneInvalidDataTableColumns(dataTable);
            }

            item.SetIncrementalDataColumnNames(incrementalDataColumnNames);

            var sessionColumns = GetSessionColumns(item, dataTable, willDataBeModifiedOutsideApi);
            var session = CreateDataLoadSession(item, sessionColumns);

            TableUtilities.ValidateIncrementalDataColumns(item);

            var wrappedDBConnection = separateWrappedConnection ?? Master.GetWrappedSyncConnection();

            // The two lambdas run inside the steps in their set order: the temporary table must be
            // filled before the merge reads it.
            var steps = SyncAPILoadSteps.CreateForIncrementByKey(
                wrappedDBConnection,
                item,
                session.ItemTableDef,
                session.TempTableDef,
                () => BulkDbOperations.BulkInsert(wrappedDBConnection, dataTable, session.TempTableDef),
                () => TableUtilities.MergeTempTableIntoItemTable(item, session.TempTableDef, session.ItemTableDef, wrappedDBConnection),
                incrementalByKeyIndexingIsEnabled
            );

            foreach (var step in steps)
            {
                step.Execute();
            }
        }

        public string QuotedTableNameWithSyncSchema(string tableName)
        {
            return ItemUtilities.QuotedTableNameWithSyncSchema(tableName);
        }

        /// <summary>
        /// Snapshots a table of rows into the item. Zero rows return at once without touching the
        /// item. Otherwise the snapshot period is set, a SyncMoment column is added to every row
        /// from the time zone and the item's SnapshotDayEnd (zero when unset), and the load steps
        /// run. The moment from the first row is what the steps receive. LastSyncProcess is only
        /// set on the tracked entity, and nothing here saves it.
        /// </summary>
        public void SnapshotData(
            int itemID,
            DataTable dataTable,
            string snapshotPeriod,
            TimeZoneInfo timezone,
            bool willDataBeModifiedOutsideApi
        )
        {
            if (dataTable.Rows.Count == 0) return;

            var now = DateTime.UtcNow;
            var item = GetEntityByID(itemID);

            item.SnapshotPeriod = snapshotPeriod;

            // Session columns are derived before SyncMoment is added, so the session's column list
            // does not include SyncMoment.
            var sessionColumns = GetSessionColumns(item, dataTable, willDataBeModifiedOutsideApi);
            var session = CreateDataLoadSession(item, sessionColumns);

            ItemUtilities.AddSyncMomentColumnWithValues(dataTable, timezone, item.SnapshotDayEnd ?? TimeSpan.Zero);
            var syncMoment = dataTable.Rows[0].Field<DateTime>("SyncMoment");

            // Unlike the other loads, snapshots always use the master's sync connection; there is
            // no separate connection parameter.
            var wrappedDBConnection = Master.GetWrappedSyncConnection();

            var maxSyncRowNumber =
                new MaxSyncRowNumberQuery(session.ItemTableDef.TableName, wrappedDBConnection)
                    .TryGetValue();

            var steps = SyncAPILoadSteps.CreateForSnapshot(
                wrappedDBConnection,
                item,
                session.ItemTableDef,
                () => BulkDbOperations.BulkInsert(wrappedDBConnection, dataTable, session.ItemTableDef),
                syncMoment,
                maxSyncRowNumber,
                EventBus,
                new SnapshotPeriodCalculator(CustomPeriodTypeProvider)
            );

            foreach (var step in steps) { step.Execute(); }

            item.LastSyncProcess = now;
        }

        public void SnapshotData<T>(
            int itemID,
            IEnumerable<T> objects,
            string snapshotPeriod,
            TimeZoneInfo timeZone,
            bool willDataBeModifiedOutsideApi
        )
        {
            SnapshotData(itemID, objects.ToDataTable(), snapshotPeriod, timeZone, willDataBeModifiedOutsideApi);
        }

        /// <summary>
        /// Processes the item's uploaded parts through the full decorated handler, using the latest
        /// cached log's parts version and log ID when a log exists, and none otherwise. The item is
        /// marked "Available" only after the handler returns, so a failure leaves the status
        /// unchanged.
        /// </summary>
        public void Sync_Process(int itemID)
        {
            var itemLog = ItemLogCache.GetLatestLogForEntity(itemID);

            ProcessSyncClientItem.Handle(
                new ProcessSyncClientItemCommand(
                    itemID,
                    itemLog?.PartsVersion,
                    itemLog == null ? Maybe.None : Maybe.From(itemLog.ID)
                )
            );

            GetEntityByID(itemID).Status = "Available";
            Master.SyncEntities.SaveChanges();
        }

        public void Sync_Queue(int itemID)
        {
            GetEntityByID(itemID).Status = "Queued";
            Master.SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Queues each ID through the single-item Sync_Queue; ProcessBulkOperation labels results
        /// with "Item".
        /// </summary>
        public void Sync_Queue(IEnumerable<int> itemIDs)
        {
            ProcessBulkOperation(Sync_Queue, itemIDs, "Item");
        }

        /// <summary>
        /// Replaces the item's client metadata with the JSON form of the DTO and saves at once.
        /// </summary>
        public void UpdateClientMetadata(int itemID, ClientMetadataDto clientMetadata)
        {
            var item = GetEntityByID(itemID);
            item.ClientMetadataJSON = clientMetadata.ToJson();

            Master.SyncEntities.SaveChanges();
        }

        /// <summary>
        /// Returns an empty DataTable whose columns match the item's column metadata, by running
        /// SELECT TOP 0 against the item's table. With onlyColumnsWithValues, a column is kept only
        /// if a TOP 1 probe finds a non-null value in it. That costs one query per column, and any
        /// probe that throws counts as having no values. When no columns remain, a plain DataTable
        /// with no columns is returned instead of running a query.
        /// </summary>
        public DataTable GetEmptyDataTableForExistingData(
            int itemID,
            bool onlyColumnsWithValues = false,
            WrappedSqlConnection separateWrappedConnection = null
        )
        {
            var item = GetEntityByID(itemID);

            var wrappedDBConnection = separateWrappedConnection ?? Master.GetWrappedSyncConnection();

            var tableName = item.GetItemTableName();
            var quotedItemSchemaAndTableName = QuotedTableNameWithSyncSchema(tableName);

            var columns = Master.SyncEntities.Columns.Where(c => c.ItemID == itemID).ToList();

            if (onlyColumnsWithValues)
            {
                columns = columns.Where(column =>
                {
                    try
                    {
                        var quotedColumnName = column.Name.QuoteIdentifier();
                        var columnHasValues =
                            $"SELECT TOP 1 CONVERT(bit, 1) FROM {quotedItemSchemaAndTableName} WHERE {quotedColumnName} IS NOT NULL";
                        return wrappedDBConnection.Boolean(columnHasValues);
                    }
                    catch (Exception)
                    {
                        // Ignore as columns might have been dropped, if so, will be ignored
                        return false;
                    }
                }).ToList();
            }

            if (!columns.Any()) return new DataTable();

            var columnNamesConcat = columns.Select(c => c.Name.QuoteIdentifier()).Join(", ");
            var query = $"SELECT TOP 0 {columnNamesConcat} FROM {quotedItemSchemaAndTableName}";

            var dataTable = wrappedDBConnection.DataTable(query);

            return dataTable;
        }

        /// <summary>
        /// Removes every column whose contract data type string starts with "X". Names are
        /// collected first and removed afterwards, because a DataColumnCollection cannot be changed
        /// while it is being enumerated.
        /// </summary>
        static void PruneInvalidDataTableColumns(DataTable dataTable)
        {
            var columnsToRemove = new List<string>();

            foreach (DataColumn column in dataTable.Columns)
            {
                var clrDataType = new ClrDataType(column.DataType);
                var colType = clrDataType.ToContractDataType();

                if (colType.StartsWith("X", StringComparison.InvariantCulture))
                {
                    columnsToRemove.Add(column.ColumnName);
                }
            }

            foreach (var col in columnsToRemove)
            {
                dataTable.Columns.Remove(col);
            }
        }

        /// <summary>
        /// Checks, in order, that the column exists, that its name has no grave accent (Compute
        /// needs that character for quoting), that it is typed DateTime, and that no row holds null
        /// or default(DateTime). The last check rejects default values even though its message only
        /// mentions nulls.
        /// </summary>
        static void ValidateIncrementalDataColumnForDataTableForByDate(DataTable dataTable, string itemName, string incrementalDataColumnName)
        {
            var incDataColumn = dataTable.Columns[incrementalDataColumnName];
            if (incDataColumn == null)
                throw new Exception($"Incremental data column '{incrementalDataColumnName}' for item '{itemName}' does not exist.");

            if (incrementalDataColumnName.Contains("`"))
                throw new Exception($"Incremental data column name '{incrementalDataColumnName}' for item '{itemName}' contains a grave accent (`) which is not supported.");

            if (incDataColumn.DataType != typeof(DateTime))
                throw new Exception($"Incremental data column '{incrementalDataColumnName}' for item '{itemName}' is not a datetime column.");

            if (dataTable.AsEnumerable().Any(r => r.IsNull(incrementalDataColumnName) || (DateTime)r[incrementalDataColumnName] == default(DateTime)))
                throw new Exception($"Incremental data column '{incrementalDataColumnName}' for item '{itemName}' contains null values.");
        }

        /// <summary>
        /// Opens a data load session for the item with exactly the given columns. The indexing flag
        /// and the compression setting are read from the repositories on each call.
        /// </summary>
        DataLoadSession CreateDataLoadSession(IItemEntity item, List<IColumnContract> sessionColumns)
        {
            return DataLoadSessionFactory.StartSession(
                item,
                new ExplicitSessionColumnsProvider(sessionColumns),
                SyncFeatureFlagRepository.Feature_IncrementalByKeyIndexing,
                SystemSettingsRepository.DataCompressionType_SyncDBItemTables,
                true,
                Maybe<int>.None
            );
        }

        /// <summary>
        /// Builds one column contract per DataTable column, from its CLR type and a length. Callers
        /// pass willDataBeModifiedOutsideApi as skipColumnLengthOptimisation, so data expected to
        /// change outside the API skips the length optimisation. Either way, ItemUtilities decides
        /// whether a specified length is used or an optimum is calculated from the table's values.
        /// </summary>
        List<IColumnContract> GetSessionColumns(EFItem item, DataTable dataTable, bool skipColumnLengthOptimisation)
        {
            var sessionColumns = new List<IColumnContract>();

            foreach (DataColumn column in dataTable.Columns)
            {
                var dataType = new ClrDataType(
                    column.DataType,
                    ItemUtilities.GetSpecifiedLengthFromColumnOrCalculateOptimum(
                        column,
                        dataTable,
                        skipColumnLengthOptimisation
                    )
                );

                sessionColumns.Add(new ColumnDto
                {
                    ItemID = item.ID,
                    Name = column.ColumnName,
                    Type = dataType.ToContractDataType()
                });
            }

            return sessionColumns;
        }
    }
}
