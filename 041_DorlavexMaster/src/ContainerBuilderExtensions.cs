/*
 * Registers the master application's services, and its ETL processing pipeline for sync items and
 * sources, on an Autofac ContainerBuilder. It has two public extension methods. One adds the
 * general master services: contexts, authorisers, repositories, connectors, design and edit
 * services, and post-sync actions. The other adds storage, S3 settings, database-build detectors
 * and the two processing command handlers with their decorators. Most components are per lifetime
 * scope, so everything resolved in one scope shares objects such as IMasterContext and
 * IMasterEntities. The ETL registrations resolve IMasterContext and IDatabaseRepository, which the
 * first method registers, so both methods are expected to run on the same builder before it is
 * built.
 */
using System;
using System.Data.Entity;
using Autofac;
using Dorlavex.Autofac;
using Dorlavex.Database;
using Dorlavex.FS;
using Dorlavex.Identity;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.DashboardHelper;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Converters;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Databases.Edit;
using Dorlavex.Master.Databases.Edit.Commands.Visitors;
using Dorlavex.Master.Databases.Edit.LiveModels;
using Dorlavex.Master.ETL.Interfacing;
using Dorlavex.Master.ETL.Interfacing.SqlEnrichment;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.ProfileSettings;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.RealTime;
using Dorlavex.SharedModels;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.AppGeneratedItem;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Item;
using Dorlavex.Sync.Processing.Item.ProcessItemCommand;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Processing.Source;
using Dorlavex.Sync.Processing.Source.Steps;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.ItemData;
using Shared.CQS;

namespace Dorlavex.Master
{
  /// <summary>
  /// Keeps no state of its own; each method only adds registrations to the builder it is given, and
  /// nothing is resolved until that builder is built and used.
  /// </summary>
  public static class ContainerBuilderExtensions
  {
    /// <summary>
    /// Every registration here is per lifetime scope except three that are container-wide:
    /// FederatedApiSettingsRepository, EncryptSettingIfApplicable and the shared expression cache.
    /// For example, a request scope gets exactly one MasterContext, and every component resolved in
    /// that scope is handed the same one.
    /// </summary>
    public static void RegisterInternalDorlavexMasterDependencies(
      this ContainerBuilder builder )
    {
      builder
        .RegisterType<UnauthenticatedUserContext>()
        .As<IUnauthenticatedUserContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Models.Users.AuthorisationRequestor>()
        .As<SharedModels.IAuthorisationRequestor>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Authoriser>()
        .As<IAuthoriser>()
        .InstancePerLifetimeScope();

      // Listing several As<> calls on one registration exposes a single component under each
      // interface. Within a scope, resolving IWidgetContext and then IInternalWidgetContext
      // returns the same WidgetContext object.
      builder
        .RegisterType<WidgetContext>()
        .As<IWidgetContext>()
        .As<IInternalWidgetContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<SettingContext>()
        .As<ISettingContext>()
        .As<IInternalSettingContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<SessionContext>()
        .As<ISessionContext>()
        .As<IInternalSessionContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<LogAuditContext>()
        .As<ILogAuditContext>()
        .As<IInternalLogAuditContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Authorisers.FavouriteAuthoriser>()
        .As<Authorisers.IFavouriteAuthoriser>()
        .InstancePerLifetimeScope();

      // FindConstructorsWith replaces Autofac's default constructor search, which looks only at
      // public constructors, with the finder given here. The later registrations that carry the
      // same call depend on it in the same way.
      builder
        .RegisterType<SubscribeContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<ISubscribeContext>()
        .InstancePerLifetimeScope();

      // One DatabaseRepository per scope serves both as the database repository and as the
      // identifier context for DatabaseId/DatabaseGuid, so both views share whatever state it
      // holds.
      builder
        .RegisterType<Contexts.Database.DatabaseRepository>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IDatabaseRepository>()
        .As<Identity.IIdentifierContext<DatabaseId, DatabaseGuid>>()
        .InstancePerLifetimeScope();

      // Command handlers are registered against the closed ICommandHandler<T> for their command. A
      // caller asking for ICommandHandler<DeleteFavouriteCommand> therefore gets this handler.
      builder
        .RegisterType<Handlers.DeleteFavourite.DeleteFavouriteCommandHandler>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<ICommandHandler<Handlers.DeleteFavourite.DeleteFavouriteCommand>>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Handlers.RemoveShare.RemoveShareCommandHandler>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<ICommandHandler<Handlers.RemoveShare.RemoveShareCommand>>()
        .InstancePerLifetimeScope();


      builder
        .RegisterType<FavouriteContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IFavouriteContext>()
        .As<IInternalFavouriteContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<FolderContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IFolderContext>()
        .As<IInternalFolderContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<UserDatabaseContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IUserDatabaseContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<RestrictionXmlJsonConverter>()
        .As<IRestrictionXmlJsonConverter>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<WidgetValueCacheContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IWidgetValueCacheContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<UserSettingRepository>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IUserSettingRepository>()
        .InstancePerLifetimeScope();

      // DashboardContext is exposed three ways; consumers asking for IDashboardContextWithoutAuth
      // receive the same per-scope object as those asking for IDashboardContext.
      builder
        .RegisterType<DashboardContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IDashboardContext>()
        .As<IInternalDashboardContext>()
        .As<IDashboardContextWithoutAuth>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<PresentationContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IPresentationContext>()
        .As<IInternalPresentationContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<UserFolderContext>()
        .As<IUserFolderContext>()
        .InstancePerLifetimeScope();

      // The authoriser registrations live in RegisterAuthorisers below. Their position in this
      // sequence does not affect resolution, because Autofac resolves nothing until the container
      // is built.
      builder.RegisterAuthorisers();

      builder
        .RegisterType<ProfileSettingContext>()
        .As<IProfileSettingContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<LicenceRestrictedProfileSettingProvider>()
        .As<ILicenceRestrictedProfileSettingProvider>()
        .InstancePerLifetimeScope();

      // BaseSettingContext also stands in as Settings.ISettingValueRepository, so both interfaces
      // read through one object per scope.
      builder
        .RegisterType<BaseSettingContext>()
        .As<IBaseSettingContext>()
        .As<Settings.ISettingValueRepository>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<LicenceSettingContext>()
        .As<ILicenceSettingContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<AlertCacheContext>()
        .As<IAlertCacheContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<UserNotificationContext>()
        .As<IUserNotificationContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<BookmarkContext>()
        .As<IBookmarkContext>()
        .InstancePerLifetimeScope();

      // SingleInstance gives one object for the whole container. Any dependencies it takes are
      // resolved from the root scope, not from the scope that first requests it.
      builder
        .RegisterType<FederatedApiSettingsRepository>()
        .As<IFederatedApiSettingsRepository>()
        .SingleInstance();

      builder
        .RegisterType<DorlavexConnectContext>()
        .As<IDorlavexConnectContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<DorlavexConnectRunContext>()
        .As<IDorlavexConnectRunContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<DorlavexConnectVersionContext>()
        .As<IDorlavexConnectVersionContext>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<DorlavexConnectSettingsRepository>()
        .As<IDorlavexConnectSettingsRepository>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<DorlavexConnectMetadataContext>()
        .As<IDorlavexConnectMetadataContext>()
        .InstancePerLifetimeScope();

      // The connector service, its permission checks and its repository are each per scope, so a
      // permission check and the repository it consults see the same scope's data objects.
      builder
        .RegisterType<ConnectorService>()
        .As<IConnectorService>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<ConnectorPermissions>()
        .As<IConnectorPermissions>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<AdministerPermission>()
        .As<IAdministerPermission>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<RunPermission>()
        .As<IRunPermission>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<ConnectorRepository>()
        .As<IConnectorRepository>()
        .InstancePerLifetimeScope();


      // The dataCompressionType constructor argument is matched on both type and name. Its value
      // is read from ISystemSettingRepository.DataCompressionType_SyncDBItemTables when the
      // service is built, i.e. once per scope. If the parameter is renamed, the predicate stops
      // matching and Autofac falls back to resolving DataCompressionType from the container.
      builder
        .RegisterType<AppGeneratedItemService>()
        .As<IAppGeneratedItemService>()
        .WithParameter(
          ( pi, _ ) => pi.ParameterType == typeof(Dorlavex.Constants.ETL.DataCompressionType) && pi.Name == "dataCompressionType",
          ( _, context ) => context.Resolve<ISystemSettingRepository>()
            .DataCompressionType_SyncDBItemTables )
        .InstancePerLifetimeScope();

      builder
        .RegisterType<S3ClientFactory>()
        .As<IS3ClientFactory>()
        .InstancePerLifetimeScope();

      // ExternalFileAccessor is what any component asking for IFileAccessor receives through this
      // builder.
      builder
        .RegisterType<ExternalFileAccessor>()
        .As<IFileAccessor>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<DirectUploadProcessor>()
        .As<IDirectUploadProcessor>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Helpers.CustomAction.SyncAPI>()
        .As<SharedModels.CustomActions.ISyncAPI>()
        .InstancePerLifetimeScope();

      // The snapshotMomentCalculator argument is built fresh with the User of the scope's
      // IMasterContext. Staging actions therefore compute moments for the user of the current
      // scope, not one fixed at startup.
      builder.RegisterType<PostSyncActions.StagingActionRunner>()
        .As<Sync.Processing.Source.PostSyncActions.IStagingActionRunner>()
        .WithParameter( ( pi, _ ) =>
            pi.ParameterType == typeof( ISnapshotMomentCalculator ) && pi.Name == "snapshotMomentCalculator",
          ( _, ctx ) => new SnapshotMomentCalculator(
            ctx.Resolve<IMasterContext>().User ) ).InstancePerLifetimeScope();

      // The preview cache is per scope, so whatever it holds lives only as long as that scope and
      // is not shared between scopes.
      builder
        .RegisterType<SyncViewPreviewCache>()
        .As<ISyncViewPreviewCache>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<SyncViewPreviewCreator>()
        .As<ISyncViewPreviewCreator>()
        .InstancePerLifetimeScope();

      // The post-sync action services, repository, resolver and mapping providers are all per
      // scope, so one scope's chain of them shares one set of instances.
      builder.RegisterType<PostSyncActions.PostSyncActionService>()
        .As<PostSyncActions.IPostSyncActionService>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.PostSyncActionSolutionService>()
        .As<PostSyncActions.IPostSyncActionSolutionService>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.PostSyncActionPreviewService>()
        .As<PostSyncActions.IPostSyncActionPreviewService>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.ViewColumnResolver>()
        .As<PostSyncActions.IViewColumnResolver>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.PostSyncActionRepository>()
        .As<PostSyncActions.IPostSyncActionRepository>()
        .InstancePerLifetimeScope();

      builder.RegisterType<App.SessionSummaryProvider>()
        .As<App.ISessionSummaryProvider>()
        .InstancePerLifetimeScope();

      builder.RegisterType<SyncSources.SyncSourceRepository>()
        .As<SyncSources.ISyncSourceRepository>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.Logs.PostSyncActionLogsMapModelToEntitiesProvider>()
        .As<PostSyncActions.Logs.IPostSyncActionLogsMapModelToEntitiesProvider>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.PostSyncActionHistories.PostSyncActionHistoriesMapModelToEntitiesProvider>()
        .As<PostSyncActions.PostSyncActionHistories.IPostSyncActionHistoriesMapModelToEntitiesProvider>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PostSyncActions.PostSyncActionEntityQueryFactoryProvider>()
        .As<PostSyncActions.IPostSyncActionEntityQueryFactoryProvider>()
        .InstancePerLifetimeScope();

      // EncryptSettingIfApplicable is a container-wide ICommandHandler<EFSetting>; every scope
      // gets the same handler object.
      builder.RegisterType<Contexts.SettingHelpers.EncryptSettingIfApplicable>()
        .As<ICommandHandler<EFSetting>>().SingleInstance();

      builder.RegisterType<MasterDbContextTransactionManager>().As<IMasterDbContextTransactionManager>()
        .InstancePerLifetimeScope();


      builder.RegisterType<UserDashboardContext>().As<IUserDashboardContext>().InstancePerLifetimeScope();
      builder.RegisterType<UserFavouriteContext>().As<IUserFavouriteContext>().InstancePerLifetimeScope();
      builder.RegisterType<DashboardCloner>().As<IDashboardCloner>().InstancePerLifetimeScope();
      builder.RegisterType<RealTimeDatabaseUpdateCreator>().As<IRealTimeDatabaseUpdateCreator>().InstancePerLifetimeScope();

      // RegisterInstance hands out the already existing ExpressionCache.Instance, so the root and
      // every scope share one cache.
      builder.RegisterInstance<IExpressionCache>( ExpressionCache.Instance );
      builder.RegisterType<RestrictionChangeContext>().As<IRestrictionChangeContext>().InstancePerLifetimeScope();
      builder.RegisterType<DefinedPeriodContext>().As<IInternalDefinedPeriodContext>().InstancePerLifetimeScope();
      builder.RegisterType<UserDatabaseSequenceService>().As<IUserDatabaseSequenceService>().InstancePerLifetimeScope();
      // AsSelf lets components depend on the concrete MasterContext type and still get the same
      // per-scope object that IMasterContext consumers get.
      builder.RegisterType<MasterContext>()
        .As<IMasterContext>()
        .AsSelf()
        .InstancePerLifetimeScope();

      // UserContext also serves as the identifier context for UserId/UserGuid, one instance per
      // scope for both interfaces.
      builder.RegisterType<UserContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IUserContext>()
        .As<Identity.IIdentifierContext<UserId, UserGuid>>()
        .InstancePerLifetimeScope();

      builder.RegisterType<SolutionContext>()
        .As<IInternalSolutionContext>()
        .InstancePerLifetimeScope();

      // StatementsService is likewise the identifier context for StatementId/StatementGuid,
      // sharing its instance with IStatementsService consumers in the scope.
      builder.RegisterType<StatementsService>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IStatementsService>()
        .As<Identity.IIdentifierContext<StatementId, StatementGuid>>()
        .InstancePerLifetimeScope();

      builder.RegisterType<RestrictionContext>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IRestrictionsProvider>()
        .InstancePerLifetimeScope();

      builder.RegisterType<ItemRepository>()
        .As<IItemRepository>()
        .InstancePerLifetimeScope();

      builder.RegisterType<CustomPeriodTypeProvider>()
        .As<Abstractions.ICustomPeriodTypeProvider>()
        .InstancePerLifetimeScope();

      builder.RegisterType<EstimatedQueryPlanner>()
        .As<IQueryPlanner>()
        .InstancePerLifetimeScope();

      builder.RegisterType<CoreDatabaseNames>()
        .As<ICoreDatabaseNames>()
        .InstancePerLifetimeScope();

      // ISourceContext is not constructed here. It is read from the scope's
      // MasterContext.SourceContext the first time it is requested in a scope, and that object is
      // then reused for the rest of the scope.
      builder.Register( ctx => ctx.Resolve<IMasterContext>().SourceContext )
        .As<ISourceContext>()
        .InstancePerLifetimeScope();

      builder.RegisterType<DashboardRepository>()
        .FindConstructorsWith( InternalConstructorFinder.Instance )
        .As<IDashboardRepository>()
        .InstancePerLifetimeScope();

      builder.RegisterType<PasswordLoginFlowContext>()
        .As<IPasswordLoginFlowContext>()
        .InstancePerLifetimeScope();      
      // The WorkingDays and EFSolutionSources sets come from the scope's IMasterEntities, so
      // queries through them use the same entities object as every other component in the scope.
      builder.Register( ctx => ctx.Resolve<IMasterEntities>().WorkingDays ).As<IDbSet<WorkingDay>>()
        .InstancePerLifetimeScope();

      builder.Register( ctx => ctx.Resolve<IMasterEntities>().EFSolutionSources ).As<IDbSet<EFSolutionSource>>()
        .InstancePerLifetimeScope();

      builder.RegisterType<WorkingDaysAPI>().As<Abstractions.IWorkingDaysAPI>()
        .InstancePerLifetimeScope();

      builder.RegisterType<TransformedSyncItemFactory>().As<ITransformedSyncItemFactory>().InstancePerLifetimeScope();

      builder.RegisterType<DatabaseLastUpdateChecker>().As<IDatabaseLastUpdateChecker>().InstancePerLifetimeScope();

      builder.RegisterType<DatabaseProjectService>().As<IDatabaseProjectService>().InstancePerLifetimeScope();

      builder.RegisterType<VersionContext>().As<IProjectProvider>().InstancePerLifetimeScope();

      builder.RegisterType<DesignRepository>().As<IDesignRepository>().InstancePerLifetimeScope();

      builder.RegisterType<DesignService>().As<IDesignService>().InstancePerLifetimeScope();

      builder.RegisterType<GroupingService>().As<IGroupingService>().InstancePerLifetimeScope();

      builder.RegisterType<EditDatabaseService>().As<IEditDatabaseService>().InstancePerLifetimeScope();

      builder.RegisterType<PreExecutionValidator>().As<IPreExecutionValidator>().InstancePerLifetimeScope();

      builder.RegisterType<EditStreamsService>().As<IEditStreamsService>().InstancePerLifetimeScope();

      builder.RegisterType<EditMeasuresService>().As<IEditMeasuresService>().InstancePerLifetimeScope();

      builder.RegisterType<EditDimensionsService>().As<IEditDimensionsService>().InstancePerLifetimeScope();

      builder.RegisterType<LiveDatabaseService>().As<ILiveDatabaseService>().InstancePerLifetimeScope();

      builder.RegisterType<DatabaseHistoryPopulator>().As<IDatabaseHistoryPopulator>().InstancePerLifetimeScope();

      // The edit visitors are per scope, so edit services resolved in one scope share the same
      // visitor objects.
      builder.RegisterType<EditDesignVisitor>().As<IEditDesignVisitor>().InstancePerLifetimeScope();
      builder.RegisterType<EditCubeVisitor>().As<IEditCubeVisitor>().InstancePerLifetimeScope();
      builder.RegisterType<GlobalIdentifierLookup>().As<Identity.IGlobalIdentifierLookup>().InstancePerLifetimeScope();

      // RegisterGeneric maps the open generic type. A request for IIdentifierLookup<A,B> with any
      // type arguments builds IdentifierLookup<A,B>, and each closed pair gets its own per-scope
      // instance.
      builder.RegisterGeneric( typeof( IdentifierLookup<,> ) )
        .As( typeof( Identity.IIdentifierLookup<,> ) )
        .InstancePerLifetimeScope();

      builder.RegisterType<SolutionsRepository>().As<ISolutionsRepository>().InstancePerLifetimeScope();

      builder.RegisterType<ObservableUserRepository>().As<Abstractions.User.IObservableUserRepository>()
        .InstancePerLifetimeScope();
    }
    /// <summary>
    /// Registers the ETL processing pipeline. The handler registrations below resolve
    /// IMasterContext, IDatabaseRepository and other services registered by
    /// RegisterInternalDorlavexMasterDependencies, so resolving them fails unless that method ran
    /// on the same builder.
    /// </summary>
    public static void RegisterDorlavexMasterEtlDependencies(
      this ContainerBuilder builder )
    {
      builder
        .RegisterType<LogSyncContext>()
        .As<Abstractions.ILogSyncAPI>()
        .As<ILogSyncContext>()
        .InstancePerLifetimeScope();
      builder
        .RegisterType<Contexts.Item.Storage.ItemStorageFactory>()
        .As<Abstractions.IItemStorageFactory>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<SyncS3SettingsProvider>()
        .As<ISyncS3SettingsProvider>()
        .InstancePerLifetimeScope();

      builder.RegisterType<Settings.TypedValues.SyncS3PartVersionsPerItemSetting>()
        .As<Abstractions.ISyncS3PartVersionsPerItemSetting>().InstancePerLifetimeScope();

      builder
        .RegisterType<SnapshotPeriodCalculator>()
        .As<ISnapshotPeriodCalculator>()
        .InstancePerLifetimeScope();
      
      // The two detectors are registered under different closed forms of
      // IDatabaseBuildingForEntityDetector<T>. Asking for the EFItem form gives the sync-item
      // detector, and the EFSource form gives the sync-source detector.
      builder
        .RegisterType<DatabaseIsBuildingForSyncItemDetector>()
        .As<IDatabaseBuildingForEntityDetector<EFItem>>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<DatabaseBuildingForSyncSourceDetector>()
        .As<IDatabaseBuildingForEntityDetector<EFSource>>()
        .InstancePerLifetimeScope();
      
      // Five constructor arguments are supplied by matching both type and name; all others are
      // resolved from the container as usual. Compression type and snapshot calculator are filled
      // as in the earlier registrations. The short-circuit evaluator is always
      // ShortCircuitEvaluator.None, and the normalizer factory is always a new
      // DataNormalizerFactory(true).
      builder.RegisterType<ProcessSyncClientItemCommandHandler>().As<ICommandHandler<ProcessSyncClientItemCommand>>()
        .WithParameter(
          ( pi, _ ) => pi.ParameterType == typeof(Dorlavex.Constants.ETL.DataCompressionType) && pi.Name == "dataCompressionType",
          ( _, context ) => context.Resolve<ISystemSettingRepository>()
            .DataCompressionType_SyncDBItemTables )
        .WithParameter( ( pi, _ ) =>
            pi.ParameterType == typeof( ISnapshotMomentCalculator ) && pi.Name == "snapshotMomentCalculator",
          ( _, ctx ) => new SnapshotMomentCalculator(
            ctx.Resolve<IMasterContext>().User ) )
        .WithParameter( ( pi, _ ) =>
            pi.ParameterType == typeof( Lazy<Abstractions.IItemProcessingPartsProvider> ) &&
            pi.Name == "lazyPartsProvider",
          ( _, ctx ) =>
          {
            // The storage factory is resolved immediately, because the component context given to
            // this lambda is only valid during this resolution, so the Lazy captures the factory
            // rather than ctx. CreateProcessingPartsProvider runs only when the handler first
            // reads Value; later reads return that same provider.
            var itemStorageFactory = ctx.Resolve<Abstractions.IItemStorageFactory>();
            return new Lazy<Abstractions.IItemProcessingPartsProvider>( () =>
              itemStorageFactory.CreateProcessingPartsProvider() );
          } )
        .WithParameter(
          ( pi, _ ) => pi.ParameterType == typeof(ShortCircuitEvaluator) && pi.Name == "shortCircuitEvaluator",
          ( _, _ ) => ShortCircuitEvaluator.None )
        .WithParameter(
          ( pi, _ ) => pi.ParameterType == typeof(IDataNormalizerFactory) && pi.Name == "dataNormalizerFactory",
          ( _, _ ) => new DataNormalizerFactory( true ) )
        .InstancePerLifetimeScope();

      // ProcessSourceHandler gets ShortCircuitEvaluator.None and a SourceStepFactory that is
      // assembled by hand from scope services, rather than one resolved from the container.
      builder.RegisterType<ProcessSourceHandler>().As<ICommandHandler<ProcessSourceCommand>>()
        .WithParameter(
          ( pi, _ ) => pi.ParameterType == typeof(ShortCircuitEvaluator) && pi.Name == "shortCircuitEvaluator",
          ( _, _ ) => ShortCircuitEvaluator.None )
        .WithParameter( ( pi, _ ) =>
            pi.ParameterType == typeof( IStepFactory ) && pi.Name == "stepFactory",
          ( _, ctx ) =>
          {
            // One IMasterEntities is resolved and passed to SyncCustomPeriodTypeAPI and to the new
            // CustomPeriodContext and CustomPeriodTypeContext, so all three work on the scope's
            // single entities object. The staging runner is requested as Lazy, so
            // StagingActionRunner and its snapshot calculator are built only if the factory reads
            // the value.
            var masterEntities = ctx.Resolve<IMasterEntities>();
            return new SourceStepFactory(
              ctx.Resolve<ISyncEntities>(),
              ctx.Resolve<Abstractions.Connection.IIsolatedReadUncommittedSyncSqlConnectionFactory>(),
              ctx.Resolve<Abstractions.Connection.IIsolatedReadCommittedSyncSqlConnectionFactory>(),
              new SyncCustomPeriodTypeAPI(
                masterEntities,
                new CustomPeriodContext( masterEntities ),
                new CustomPeriodTypeContext( masterEntities ),
                ctx.Resolve<IDefinedPeriodContext>(),
                new Shared.EF.Transactions.SynchronisationFactory(),
                ctx.Resolve<Shared.Logging.Logger.ApplicationErrors.IApplicationErrorLogger>(),
                ctx.Resolve<IDatabaseMetadataProvider>(),
                ctx.Resolve<Shared.App.Session.IOrganisationProvider>(),
                ctx.Resolve<IDatabaseRepository>() ),
              ctx.Resolve<Dorlavex.Sync.Server.ItemData.ISyncItemDatabaseObjectRepository>(),
              ctx.Resolve<Shared.EventBus.IEventBus>(),
              ctx.Resolve<Abstractions.ICoreDatabasePlaceholderResolver>(),
              ctx.Resolve<Lazy<Sync.Processing.Source.PostSyncActions.IStagingActionRunner>>() );
          } )
        .InstancePerLifetimeScope();
      // Autofac applies decorators in registration order, each one wrapping the result of the
      // previous. A resolved ICommandHandler<ProcessSyncClientItemCommand> is therefore
      // ProcessExceptionWrappingDecorator around CommandUnitOfWorkDecorator around the handler. A
      // call enters the exception wrapper first and reaches the handler last; swapping these
      // registrations reverses that nesting.
      builder.RegisterDecorator<CommandUnitOfWorkDecorator<ProcessSyncClientItemCommand, ISyncEntities>,
        ICommandHandler<ProcessSyncClientItemCommand>>();
      builder.RegisterDecorator<CommandUnitOfWorkDecorator<ProcessSourceCommand, ISyncEntities>,
        ICommandHandler<ProcessSourceCommand>>();
      builder.RegisterDecorator<ProcessExceptionWrappingDecorator<ProcessSyncClientItemCommand>,
        ICommandHandler<ProcessSyncClientItemCommand>>();
      builder.RegisterDecorator<ProcessExceptionWrappingDecorator<ProcessSourceCommand>,
        ICommandHandler<ProcessSourceCommand>>();

      builder
        .RegisterType<LogSyncContext>()
        .As<Abstractions.ILogSyncAPI>()
        .As<ILogSyncContext>()
        .InstancePerLifetimeScope();
      
      builder.RegisterType<Contexts.Item.Storage.ItemStorageFactory>().As<Abstractions.IItemStorageFactory>().InstancePerLifetimeScope();
      
      builder
        .RegisterType<SyncS3SettingsProvider>()
        .As<ISyncS3SettingsProvider>()
        .InstancePerLifetimeScope();
      
      builder.RegisterType<Settings.TypedValues.SyncS3PartVersionsPerItemSetting>().As<Abstractions.ISyncS3PartVersionsPerItemSetting>().InstancePerLifetimeScope();

      // SourceStepFactory above resolves ICoreDatabasePlaceholderResolver inside a lambda that
      // runs only at resolution time, so registering the resolver after it here still satisfies
      // it.
      builder.RegisterType<CoreDatabasePlaceholderResolver>().As<Abstractions.ICoreDatabasePlaceholderResolver>().InstancePerLifetimeScope();
      builder.RegisterType<SyncItemForDataQueryFactory>().As<ISyncItemForDataQueryFactory>().InstancePerLifetimeScope();
    }
    /// <summary>
    /// Registers each authoriser per scope under its own interface. Being private, it runs only as
    /// part of RegisterInternalDorlavexMasterDependencies.
    /// </summary>
    private static void RegisterAuthorisers( this ContainerBuilder builder )
    {
      builder
        .RegisterType<Authorisers.Databases.DatabaseAuthoriser>()
        .As<Authorisers.Databases.IDatabaseAuthoriser>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Authorisers.UserAuthoriser>()
        .As<Authorisers.IUserAuthoriser>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Authorisers.Databases.SingleDatabaseAuthoriser>()
        .As<Authorisers.Databases.ISingleDatabaseAuthoriser>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Authorisers.Databases.AllDatabasesAuthoriser>()
        .As<Authorisers.Databases.IAllDatabasesAuthoriser>()
        .InstancePerLifetimeScope();

      builder
        .RegisterType<Authorisers.LogSubscriptionAuthoriser>()
        .As<Authorisers.ILogSubscriptionAuthoriser>()
        .InstancePerLifetimeScope();
      
      builder
        .RegisterType<Authorisers.SettingsAuthoriser>()
        .As<Authorisers.ISettingsAuthoriser>()
        .InstancePerLifetimeScope();
      
    }
  }
}
