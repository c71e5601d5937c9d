/*
 * Wires up the application's Autofac container. RegisterPublicServices is the entry point: it
 * calls a chain of private extension methods, and each one adds one group of registrations, such
 * as controllers, caches, EF contexts, connection factories, Hangfire jobs, helpers, settings and
 * validators. RegisterServiceLocatorAntiPattern is a separate public step that exposes members of
 * AppContext as services of their own. Most components live once per lifetime scope; a few are
 * container-wide singletons, a few are tied to an HTTP request, and some are rebuilt on every
 * resolve. Several factory lambdas pick an implementation at resolve time from IIsCloudy. Many
 * database components get their connection string from IConnectionStringProvider through
 * ResolvedParameter lambdas.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Web.Optimization;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Integration.Mvc;
using Autofac.Integration.WebApi;
using CSharpFunctionalExtensions;
using Hangfire;
using Dorlavex.App;
using Dorlavex.App.Settings;
using Dorlavex.App_Start;
using Dorlavex.Branding;
using Dorlavex.Cache;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Organisations;
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Controllers.API;
using Dorlavex.Controllers.API.Databases.BFP;
using Dorlavex.Controllers.API.Rebates;
using Dorlavex.Controllers.Handlers;
using Dorlavex.ETL.Interfacing;
using Dorlavex.FS;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.Hangfire;
using Dorlavex.Identity;
using Dorlavex.Jobs.DorlavexConnects;
using Dorlavex.Jobs.DorlavexConnects.Hangfire;
using Dorlavex.Master;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Background;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Abstractions.Settings;
using Dorlavex.Master.App;
using Dorlavex.Master.AWS;
using Dorlavex.Master.Caches;
using Dorlavex.Master.CellComments;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Database.Cube;
using Dorlavex.Master.Contexts.Histories;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Master.Contexts.Logging;
using Dorlavex.Master.Contexts.Logging.Unified;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Contexts.SourceLog;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Contexts.Validators;
using Dorlavex.Master.CustomActions;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Entities;
using Dorlavex.Master.ETL.Interfacing.FS;
using Dorlavex.Master.Groupings;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.Calendars;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Helpers.DatabaseUsage;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Helpers.Logging;
using Dorlavex.Master.Helpers.ProfileSettings;
using Dorlavex.Master.Licencing;
using Dorlavex.Master.Models.RestrictionXmlUtilities;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.Queryables;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Security;
using Dorlavex.Master.Settings;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Master.Smtp;
using Dorlavex.Models;
using Dorlavex.Models.Hangfire;
using Dorlavex.Models.Hangfire.Context;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Hangfire.Rebates;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.Providers;
using Dorlavex.Models.Notifications;
using Dorlavex.Models.SolutionTemplates;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Security.AntiForgery;
using Dorlavex.Services;
using Dorlavex.Sync;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Endpoints;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Processing.Util;
using Dorlavex.Sync.Server;
using Dorlavex.UserEmails;
using Shared.App;
using Shared.App.Session;
using Shared.Cache;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.Email;
using Shared.Email.StandardEmails.Templating;
using Shared.EventBus;
using Shared.GuidProvider;
using Shared.Helpers;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using Shared.Time;
using Shared.Web.App;
using Shared.Web.App.Session;
using Shared.Web.Infrastructure;
using Shared.Web.Security.SSO.SAML;
using AlertCache = Dorlavex.Hangfire.AlertCache;
using Dashboard = Dorlavex.Master.Entities.Dashboard;
using Folder = Dorlavex.Master.Entities.Folder;
using ISubscription = Dorlavex.Hangfire.ISubscription;
using Parameter = Autofac.Core.Parameter;
using QueryXmlHelpers = Dorlavex.Master.Contexts.QueryXmlHelpers;
using UserDashboard = Dorlavex.Master.Entities.UserDashboard;
using UserFolder = Dorlavex.Master.Entities.UserFolder;

namespace Dorlavex
{
    /// <summary>
    /// Static holder for the container extension methods. Autofac only builds components when they
    /// are resolved, so one group may depend on services that a later group registers. Order
    /// matters only where the same service is registered more than once, because Autofac uses the
    /// last registration by default.
    /// </summary>
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers every group the web application needs by calling the private Register* helpers
        /// in turn, then adds the per-request HttpContextAccessor and the explicit session scope
        /// factory.
        /// </summary>
        public static void RegisterPublicServices(this ContainerBuilder builder)
        {
            // Autofac's web types module makes MVC/HTTP abstractions such as HttpContextBase and
            // HttpRequestBase resolvable, scoped to the current request.
            builder.RegisterModule<AutofacWebTypesModule>();

            builder.RegisterControllers();
            builder.RegisterCaches();
            builder.RegisterContexts();

            // One IsCloudy instance serves the whole container. The factory lambdas for connection
            // strings, budgeting settings and application URLs all branch on its Is value.
            builder.RegisterType<IsCloudy>().As<IIsCloudy>().SingleInstance();

            // The brand provider is a container-wide singleton. The static assets provider is
            // rebuilt for each lifetime scope.
            builder.RegisterType<AppConfigBrandProvider>().As<IBrandProvider>().SingleInstance();
            builder.RegisterType<StaticAssetsProvider>().As<IStaticAssetsProvider>().InstancePerLifetimeScope();

            // These groups register the EF contexts (cloud, master, FS, sync) and the IQueryable
            // views over the master context. Within one lifetime scope every consumer shares the
            // same context instance.
            builder.RegisterCloudEntities();
            builder.RegisterMasterEntities();
            builder.RegisterFSEntities();
            builder.RegisterQueries();
            builder.RegisterSyncEntities();

            // Registers authorisation, organisation and application configuration services.
            // RegisterCloudEntities and the cloud connection string provider resolve some of these
            // when they are built.
            builder.RegisterAuth();

            // Registers the connection string provider and the SQL connection factories and
            // caches. The entity registrations above take their connection strings from these.
            builder.RegisterDbConnections();
            builder.RegisterHangfireServices();
            builder.RegisterHangfireScheduledJobs();

            // Helpers, handlers, metrics, settings and validators are independent groups, so their
            // relative order only matters if two of them register the same service.
            builder.RegisterHelpers();
            builder.RegisterHandlers();
            builder.RegisterMetrics();
            builder.RegisterSettings();
            builder.RegisterValidators();

            builder.RegisterFSServices();
            builder.RegisterInternalDorlavexMasterDependencies();

            builder.RegisterRebatesComponents();

            builder.RegisterEtl();

            // Feature flag (OpenFeature) registration is done by a static method on
            // FeatureFlagContainer rather than through an extension on the builder.
            FeatureFlagContainer.RegisterOpenFeature(builder);

            // Per-request lifetime means IHttpContextAccessor can only be resolved inside a scope
            // that Autofac's web integration tags for an HTTP request.
            builder
                .RegisterType<HttpContextAccessor>()
                .As<IHttpContextAccessor>()
                .InstancePerRequest();

            //cross runtime explicit session scope processing:
            builder.RegisterType<NonWebScopeFactory>()
                .As<IExplicitSessionScopeFactory>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Exposes parts of AppContext as standalone services. AppContext is built from
        /// ICurrentSession, and the other three registrations read a property off the scope's
        /// AppContext rather than building their own objects.
        /// </summary>
        public static void RegisterServiceLocatorAntiPattern(this ContainerBuilder builder)
        {
            // AppContext is registered both as itself and as IAppContext in a single registration.
            // Within a lifetime scope, a request for either one therefore returns the same
            // instance.
            builder
                .Register(ctx => new AppContext(ctx.Resolve<ICurrentSession>()))
                .AsSelf()
                .As<IAppContext>()
                .InstancePerLifetimeScope();
            // The event bus is read from the scope's AppContext events on first resolve, then
            // reused for the rest of the scope.
            builder
                .Register(ctx => ctx.Resolve<AppContext>().Events.EventBus)
                .As<IEventBus>()
                .InstancePerLifetimeScope();

            // Resolves through IAppContext. Because of the shared registration above, this is the
            // same AppContext object that the event bus and cache registrations use.
            builder
                .Register(ctx => ctx.Resolve<IAppContext>().Master.SyncFilesLocationProvider)
                .As<ISyncFilesLocationProvider>()
                .InstancePerLifetimeScope();

            // ICacheCore is the Cache property of the scope's AppContext, so cache users and
            // AppContext see the same cache object.
            builder
                .Register(ctx => ctx.Resolve<AppContext>().Cache)
                .As<ICacheCore>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the ETL-related services. It adds the cloud SQL Server API and the build job
        /// service, then delegates to the master, sync server, data-load and cross-runtime
        /// registration groups.
        /// </summary>
        private static void RegisterEtl(this ContainerBuilder builder)
        {
            builder.RegisterType<CloudSqlServerAPI>()
                .As<ICloudSqlServerAPI>()
                .InstancePerLifetimeScope();

            // AsSelf plus the interface in a single registration means a request for
            // BuildJobService and a request for IBuildJobService in one scope return the same
            // instance.
            builder.RegisterType<BuildJobService>()
                .AsSelf()
                .As<IBuildJobService>()
                .InstancePerLifetimeScope();

            builder.RegisterDorlavexMasterEtlDependencies();
            builder.RegisterInternalDorlavexSyncDependenciesForApi();
            builder.RegisterSyncServerFunctions();
            builder.RegisterSyncDataLoadFunctions();
            builder.RegisterSyncCrossRuntimeFunctions();
        }

        /// <summary>
        /// Registers MVC controllers from the assembly that contains MvcApplication, and Web API
        /// controllers from the assembly running this code.
        /// </summary>
        private static void RegisterControllers(this ContainerBuilder builder)
        {
            builder.RegisterControllers(typeof(MvcApplication).Assembly);
            builder.RegisterApiControllers(System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Registers the expression cache and the database metadata cache.
        /// </summary>
        private static void RegisterCaches(this ContainerBuilder builder)
        {
            // RegisterInstance hands Autofac the existing ExpressionCache.Instance object, so
            // every resolve returns that one shared object rather than constructing a new one.
            builder
                .RegisterInstance(ExpressionCache.Instance)
                .As<IExpressionCache>();

            // The metadata cache is per lifetime scope, so cached metadata lives only as long as
            // the scope that created it.
            builder.RegisterType<DatabaseMetadataCache>()
                .As<IDatabaseMetadataCache>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the health check sender and the senders for the create, delete and
        /// install-or-upgrade solution metrics. Each is scoped per lifetime scope.
        /// </summary>
        private static void RegisterMetrics(this ContainerBuilder builder)
        {
            builder
                .RegisterType<HealthCheckSender>()
                .As<IHealthCheckSender>()
                .InstancePerLifetimeScope();

            builder
                .RegisterType<SendCreateSolutionMetric>()
                .As<ISendCreateSolutionMetric>()
                .InstancePerLifetimeScope();

            builder
                .RegisterType<SendDeleteSolutionMetric>()
                .As<ISendDeleteSolutionMetric>()
                .InstancePerLifetimeScope();

            builder
                .RegisterType<SendInstallOrUpgradeSolutionMetric>()
                .As<ISendInstallOrUpgradeSolutionMetric>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the cloud global setting value provider and the rebates block designer
        /// setting. Each is scoped per lifetime scope.
        /// </summary>
        private static void RegisterSettings(this ContainerBuilder builder)
        {
            builder
                .RegisterType<CloudGlobalSettingValueProvider>()
                .As<ICloudGlobalSettingValueProvider>()
                .InstancePerLifetimeScope();

            builder
                .RegisterType<RebatesBlockDesignerSaveIfCalculationElementRemovedSetting>()
                .As<IRebatesBlockDesignerSaveIfCalculationElementRemovedSetting>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the restriction XML, licence request, database and project validators. Each is
        /// scoped per lifetime scope.
        /// </summary>
        private static void RegisterValidators(this ContainerBuilder builder)
        {
            builder.RegisterType<RestrictionXmlValidator>()
                .As<IRestrictionXmlValidator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LicenceRequestValidator>()
                .As<ILicenceRequestValidator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseValidator>()
                .As<IDatabaseValidator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ProjectValidator>()
                .As<IProjectValidator>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the financial statement (FS) services. Most are per lifetime scope; the budget
        /// mappings service and FSAppService are rebuilt on every resolve.
        /// </summary>
        private static void RegisterFSServices(this ContainerBuilder builder)
        {
            builder.RegisterType<StatementLayoutsService>()
                .As<IStatementLayoutsService>()
                .InstancePerLifetimeScope();

            // GetStatementAccountMapping is exposed under a handler interface whose name differs
            // from the class name, so search for IGetStatementAccountMappingHandler when tracing
            // its consumers.
            builder
                .RegisterType<GetStatementAccountMapping>()
                .As<IGetStatementAccountMappingHandler>()
                .InstancePerLifetimeScope();

            builder.RegisterType<StatementAccountService>()
                .As<IStatementAccountService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<FinancialCurrencyService>()
                .As<IFinancialCurrencyService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<FinancialYearBandService>()
                .As<IFinancialYearBandService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ExchangeRateService>()
                .As<IExchangeRateService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<RetainedEarningsMappingService>()
                .As<IRetainedEarningsMappingService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<FinancialStatementService>()
                .As<IFinancialStatementService>()
                .InstancePerLifetimeScope();

            // InstancePerDependency gives each consumer its own BudgetMappingsService, even when
            // two consumers are resolved in the same scope.
            builder.RegisterType<BudgetMappingsService>()
                .As<IBudgetMappingsService>()
                .InstancePerDependency();

            // FSAppService is also per dependency: each resolve constructs a new instance, which
            // shares any scoped dependencies (such as an EF context) with the rest of the scope.
            builder.RegisterType<FSAppService>()
                .As<IFSAppService>()
                .InstancePerDependency();
        }

        /// <summary>
        /// Registers the EF-backed context, service and repository classes for logging, calendars,
        /// versions, groupings, sync history, presentations and comments. Nearly all are one
        /// instance per lifetime scope.
        /// </summary>
        private static void RegisterContexts(this ContainerBuilder builder)
        {
            builder.RegisterType<DatabaseSettingsContext>()
                .As<IDatabaseSettingsContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LogRecentContext>()
                .As<ILogRecentContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<NotificationContext>()
                .As<INotificationContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LicenceSettingContext>()
                .As<ILicenceSettingContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CalendarContext>()
                .As<ICalendarContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<WorkingDayContext>()
                .As<IWorkingDayContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LineContext>()
                .As<ILineContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CommentContext>()
                .As<ICommentContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CellCommentContext>()
                .As<ICellCommentContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LogSubscriptionContext>()
                .As<ILogSubscriptionContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CustomPeriodContext>()
                .As<ICustomPeriodContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CustomPeriodTypeContext>()
                .As<ICustomPeriodTypeContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LogQueryContext>()
                .As<ILogQueryContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LogSecurityContext>()
                .As<ILogSecurityContext>()
                .InstancePerLifetimeScope();

            // Registers a factory delegate instead of a context. No As clause is given, so it is
            // exposed as Func<ILogSecurityWriterContext> itself, with Autofac's default
            // per-dependency lifetime.
            builder.Register(c =>
                {
                    // Resolving IComponentContext inside the registration captures the current
                    // scope. The delegate can then resolve from that scope later, outside this
                    // lambda.
                    var context = c.Resolve<IComponentContext>();

                    // Each call to the delegate builds a new LogSecurityWriterContext around
                    // IMasterEntities from the captured scope. Because IMasterEntities is per
                    // lifetime scope, all calls in one scope share that scope's master context.
                    return new Func<ILogSecurityWriterContext>(() => new LogSecurityWriterContext(context.Resolve<IMasterEntities>()));
                }
            );

            builder.RegisterType<DatabaseHistoriesContext>()
                .As<IDatabaseHistoriesContext>()
                .InstancePerLifetimeScope();

            // UserMeasureFormattingContext serves both IUserMeasureFormattingContext and
            // IUserMeasureFormattingProvider. One registration means both interfaces return the
            // same instance within a scope.
            builder.RegisterType<UserMeasureFormattingContext>()
                .As<IUserMeasureFormattingContext>()
                .As<IUserMeasureFormattingProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CustomViewContext>()
                .As<ICustomViewContext>()
                .InstancePerLifetimeScope();

            // LogBuildContext is also the IBuildHistoryRepository. Build history reads and build
            // log writes in one scope therefore go through the same object.
            builder.RegisterType<LogBuildContext>()
                .As<ILogBuildContext>()
                .As<IBuildHistoryRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncLogEntryContext>()
                .As<ISyncLogEntryContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SourceAuthoriserContext>()
                .As<ISourceAuthoriserContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LogErrorContext>()
                .As<ILogErrorContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<VersionContext>()
                .As<IVersionContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<VersionCreationContext>()
                .As<IVersionCreationContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DefinedPeriodContext>()
                .As<IDefinedPeriodContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncScriptHistoryContext>()
                .As<ISyncScriptHistoryContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncViewHistoryContext>()
                .As<ISyncViewHistoryContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncScriptContext>()
                .As<ISyncScriptContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CustomActionHistoryContext>()
                .As<ICustomActionHistoryContext>()
                .InstancePerLifetimeScope();

            // The closed generic UserLoginAttemptContext<EFUserLoginAttempt> binds the login
            // attempt context to the EF login attempt entity. RegisterQueries and RegisterAuth
            // expose that entity's DbSet for queries and writes.
            builder.RegisterType<UserLoginAttemptContext<EFUserLoginAttempt>>()
                .As<IUserLoginAttemptContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<AppGeneratedDataContext>()
                .As<IAppGeneratedDataContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<GroupingContext>()
                .As<IGroupingContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<GroupingDimensionContext>()
                .As<IGroupingDimensionContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<GroupingMappingContext>()
                .As<IGroupingMappingContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DesignService>()
                .As<IDesignService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<GroupingService>()
                .As<IGroupingService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DorlavexConnectService>()
                .As<IDorlavexConnectService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DorlavexConnectJobService>()
                .As<IDorlavexConnectJobService>()
                .InstancePerLifetimeScope();

            // The fully qualified name picks Shared.App.ConnectionStrings for IConnectionStrings.
            // This is separate from the IConnectionStringProvider registered in
            // RegisterDbConnections.
            builder.RegisterType<Shared.App.ConnectionStrings>()
                .As<IConnectionStrings>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SlideContext>()
                .As<ISlideContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PresentationWidgetContext>()
                .As<IPresentationWidgetContext>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CellCommentService>()
                .As<ICellCommentService>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the cloud EF context, building its entity connection string from the cloud
        /// connection string in IApplicationConfiguration.
        /// </summary>
        private static void RegisterCloudEntities(this ContainerBuilder builder)
        {
            // The lambda runs once per lifetime scope. It combines fixed CSDL/SSDL/MSL resource
            // paths and the SqlClient provider with the configured SQL connection string, then
            // passes the result with IUsernameProvider to the CloudEntities constructor. The ?.
            // operator yields null as ProviderConnectionString when no cloud connection string is
            // configured, instead of throwing at this point.
            builder
                .Register
                (
                    ctx =>
                        new CloudEntities
                        (
                            new EntityConnectionStringBuilder
                            {
                                Metadata = "res://*/Entities.CloudEntities.csdl|res://*/Entities.CloudEntities.ssdl|res://*/Entities.CloudEntities.msl",
                                Provider = "System.Data.SqlClient",
                                ProviderConnectionString = ctx.Resolve<IApplicationConfiguration>().DorlavexCloudConnectionString?.ConnectionString,
                            }.ConnectionString,
                            ctx.Resolve<IUsernameProvider>()
                        )
                )
                .As<ICloudEntities>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers MasterEntities as both IMasterEntities and IDbContext, so the two share one
        /// instance per scope. The registration builder is returned so a caller can chain further
        /// configuration; RegisterPublicServices ignores it.
        /// </summary>
        private static IRegistrationBuilder<MasterEntities, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterMasterEntities(this ContainerBuilder builder)
        {
            // The ResolvedParameter fills only a constructor parameter of type string named
            // "entityConnectionString". It starts from
            // MasterContext.MASTER_ENTITY_CONNECTION_STRING and replaces just the provider
            // connection string with the current provider's master connection string. If that
            // constructor parameter is renamed, the predicate stops matching and Autofac has no
            // value to supply for it.
            return builder.RegisterType<MasterEntities>()
                .As<IMasterEntities>()
                .As<IDbContext>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "entityConnectionString",
                        (pi, ctx) => new EntityConnectionStringBuilder(MasterContext.MASTER_ENTITY_CONNECTION_STRING)
                        {
                            ProviderConnectionString = ctx.Resolve<IConnectionStringProvider>().MasterConnectionString
                        }.ConnectionString
                    )
                )
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers FSEntities against the master database, not a database of its own.
        /// </summary>
        private static void RegisterFSEntities(this ContainerBuilder builder)
        {
            // Only a string constructor parameter named "masterConnectionString" matches. It
            // receives the same MasterConnectionString that MasterEntities uses, taken from the
            // scope's IConnectionStringProvider.
            builder.RegisterType<FSEntities>()
                .As<IFSEntities>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "masterConnectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().MasterConnectionString
                    )
                )
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Exposes DbSets of the scope's master context as IQueryable&lt;T&gt;, then registers
        /// query classes that are closed over those entity types and consume the queryables.
        /// </summary>
        private static void RegisterQueries(this ContainerBuilder builder)
        {
            // Each lambda resolves IMasterEntities, so every IQueryable here reads from the same
            // master context instance as the rest of the lifetime scope.
            builder.Register(c => c.Resolve<IMasterEntities>().EFDatabases)
                .As<IQueryable<EFDatabase>>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().EFUsers)
                .As<IQueryable<EFUser>>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().EFUserDatabases)
                .As<IQueryable<EFUserDatabase>>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().EFSettings)
                .As<IQueryable<EFSetting>>()
                .InstancePerLifetimeScope();

            // UserRestrictionQuery is closed over the four EF entity types registered just above.
            // Its constructor dependencies on IQueryable of those types are satisfied by those
            // registrations.
            builder.RegisterType<UserRestrictionQuery<EFDatabase, EFUser, EFUserDatabase, EFSetting>>()
                .As<IUserRestrictionQuery>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().Dashboards)
                .As<IQueryable<Dashboard>>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().UserDashboards)
                .As<IQueryable<UserDashboard>>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().Folders)
                .As<IQueryable<Folder>>()
                .InstancePerLifetimeScope();

            builder.Register(c => c.Resolve<IMasterEntities>().UserFolders)
                .As<IQueryable<UserFolder>>()
                .InstancePerLifetimeScope();

            // The bulk dashboard access query is likewise closed over Dashboard, UserDashboard,
            // Folder and UserFolder. The using aliases at the top of the file make these the
            // Master.Entities types.
            builder.RegisterType<BulkUserDashboardAccessQuery<Dashboard, UserDashboard, Folder, UserFolder>>()
                .As<IBulkUserDashboardAccessQuery>()
                .InstancePerLifetimeScope();

            // Login attempts are exposed for reading here. RegisterAuth wraps the same DbSet for
            // inserts and deletes.
            builder.Register(c => c.Resolve<IMasterEntities>().EFUserLoginAttempts)
                .As<IQueryable<EFUserLoginAttempt>>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the sync EF context against the provider's sync database.
        /// </summary>
        private static void RegisterSyncEntities(this ContainerBuilder builder)
        {
            // Only a string constructor parameter named "syncConnectionString" receives the
            // provider's SyncConnectionString. The value is read each time a scope first builds
            // SyncEntities.
            builder.RegisterType<SyncEntities>()
                .As<ISyncEntities>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "syncConnectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().SyncConnectionString
                    )
                )
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers authorisation, user identity, organisation resolution, application
        /// configuration and source authorisers. It also registers the login-attempt write proxy.
        /// </summary>
        private static void RegisterAuth(this ContainerBuilder builder)
        {
            builder.RegisterType<Authoriser>()
                .As<IAuthoriser>()
                .InstancePerLifetimeScope();

            // UserCache backs both IUserIdentifierProvider and IAuthorisationUserProvider, so both
            // interfaces share one cached instance per scope.
            builder.RegisterType<UserCache>()
                .As<IUserIdentifierProvider>()
                .As<IAuthorisationUserProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<EFUserToAuthorisationRequestorMapper>()
                .As<IEFUserToAuthorisationRequestorMapper>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CloudOrganisationResolver>()
                .As<ICloudOrganisationResolver>()
                .InstancePerLifetimeScope();

            // The cloud organisation provider implementation is the session-cached variant.
            // ResolveConnectionStringProvider calls GetOrganisation on it with the current
            // subdomain.
            builder.RegisterType<SessionCachedCloudOrganisationProvider>()
                .As<ICloudOrganisationProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<OnPremOrganisationFactory>()
                .As<IOnPremOrganisationFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<OrganisationSettingValueProvider>()
                .As<IOrganisationSettingValueProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<OrganisationProvider>()
                .As<IOrganisationProvider>()
                .InstancePerLifetimeScope();

            // The two-argument lambda ignores its parameters. IOrganisation is whatever
            // IOrganisationProvider.Organisation returns on the first resolve in a scope, and that
            // value is reused for the rest of the scope.
            builder.Register((c, _) => c.Resolve<IOrganisationProvider>().Organisation)
                .As<IOrganisation>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ApplicationConfiguration>()
                .As<IApplicationConfiguration>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SingleSourceAuthoriser>()
                .As<ISingleSourceAuthoriser>()
                .InstancePerLifetimeScope();

            builder.RegisterType<AllSourcesAuthoriser>()
                .As<IAllSourcesAuthoriser>()
                .InstancePerLifetimeScope();

            // The authorisation cache is looked up by the current organisation's ID, so scopes for
            // different organisations get the cache SessionAuthorizationCache keeps for their own
            // ID.
            builder.Register((c, _) => SessionAuthorizationCache.GetForOrg(c.Resolve<IOrganisationProvider>().Organisation.ID))
                .As<ISessionAuthorizationCache>()
                .InstancePerLifetimeScope();

            // A single DbSetWriteProxy around the master context's login attempts serves both
            // IInsert and IDelete. Inserts and deletes in a scope therefore go through the same
            // proxy and the same context.
            builder.Register(c => new DbSetWriteProxy<EFUserLoginAttempt>(c.Resolve<IMasterEntities>().EFUserLoginAttempts))
                .As<IInsert<EFUserLoginAttempt>>()
                .As<IDelete<EFUserLoginAttempt>>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the connection string provider and every SQL connection factory and cache.
        /// Several use ResolvedParameter to bind one shared implementation class to a particular
        /// database.
        /// </summary>
        private static void RegisterDbConnections(this ContainerBuilder builder)
        {
            // The static ResolveConnectionStringProvider field is already set when this runs,
            // because static field initializers finish before any static member of the class is
            // used. Per-lifetime-scope registration means the cloud or on-premise choice runs once
            // per scope.
            builder.Register(ResolveConnectionStringProvider)
                .As<IConnectionStringProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<MasterDbConnectionProvider>()
                .As<IMasterDbConnectionProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<WrappedSqlConnectionFactory>()
                .As<IWrappedSqlConnectionFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<IsolatedReadCommittedSqlConnectionFactory>()
                .As<IIsolatedReadCommittedSqlConnectionFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<IsolatedReadUncommittedSqlConnectionFactory>()
                .As<IIsolatedReadUncommittedSqlConnectionFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<AnyDbConnectionFactory>()
                .As<IAnyDbConnectionFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncQueryUserConnectionFactory>()
                .As<ISyncQueryUserConnectionFactory>()
                .InstancePerLifetimeScope();

            // Every ResolvedParameter below matches a string parameter named "connectionString"
            // and reads one database's string from the scope's IConnectionStringProvider. Here the
            // read-committed cache is bound to the sync database.
            builder.RegisterType<IsolatedReadCommittedSqlConnectionCache>()
                .As<ISyncSqlConnectionCache>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().SyncConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            // SqlConnectionCache is registered three times, each against a different interface and
            // database (master, rebates, CRM). Each registration is separate, so each interface
            // gets its own cache instance per scope.
            builder.RegisterType<SqlConnectionCache>()
                .As<IMasterSqlConnectionCache>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().MasterConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            // This is the same class as the master cache but with the rebates connection string.
            // Resolving IRebatesSqlConnectionCache never returns the master cache.
            builder.RegisterType<SqlConnectionCache>()
                .As<IRebatesSqlConnectionCache>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().RebatesConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            builder.RegisterType<SqlConnectionCache>()
                .As<ICRMSqlConnectionCache>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().CRMConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            // Both bound sync factories, read-uncommitted and read-committed, take the sync
            // connection string. They differ only in the implementation class that Autofac
            // constructs.
            builder.RegisterType<BoundIsolatedReadUncommittedBoundSqlConnectionFactory>()
                .As<IIsolatedReadUncommittedSyncSqlConnectionFactory>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().SyncConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            builder.RegisterType<BoundIsolatedReadCommittedSqlConnectionFactory>()
                .As<IIsolatedReadCommittedSyncSqlConnectionFactory>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().SyncConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            // BoundSqlConnectionFactory is registered three times for master, CRM and rebates, the
            // same way as SqlConnectionCache. The requested interface decides which connection
            // string the instance is built with.
            builder.RegisterType<BoundSqlConnectionFactory>()
                .As<IMasterSqlConnectionFactory>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().MasterConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            builder.RegisterType<BoundSqlConnectionFactory>()
                .As<ICRMSqlConnectionFactory>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().CRMConnectionString
                    )
                )
                .InstancePerLifetimeScope();

            builder.RegisterType<BoundSqlConnectionFactory>()
                .As<IRebatesSqlConnectionFactory>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                        (pi, ctx) => ctx.Resolve<IConnectionStringProvider>().RebatesConnectionString
                    )
                )
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the Hangfire job client, job filters, worker state and the job classes that
        /// Hangfire activates. Most are per lifetime scope, so each job runs with its own scoped
        /// dependencies.
        /// </summary>
        private static void RegisterHangfireServices(this ContainerBuilder builder)
        {
            // The background job client, both filters and the worker state source are
            // container-wide singletons, so each is shared across all scopes and jobs.
            builder.RegisterType<BackgroundJobClient>()
                .As<IBackgroundJobClient>()
                .SingleInstance();

            // The filters are registered without an interface, so they can only be resolved by
            // their concrete types.
            builder.RegisterType<StandbyWorkerFilter>()
                .SingleInstance();

            builder.RegisterType<HangfireMetricsFilter>()
                .SingleInstance();

            builder.RegisterType<WorkerStateSource>()
                .As<IWorkerStateSource>()
                .SingleInstance();

            // As<HealthCheck> on the class itself has the same effect as AsSelf. The job classes
            // below do the same, sometimes adding an interface that shares the instance.
            builder.RegisterType<HealthCheck>()
                .As<HealthCheck>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CRMEmail>()
                .As<CRMEmail>()
                .As<ICRMEmail>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CRMUpdate>()
                .As<CRMUpdate>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CustomAction>()
                .As<CustomAction>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DorlavexConnectQueue>()
                .As<DorlavexConnectQueue>()
                .InstancePerLifetimeScope();

            builder.RegisterType<Maintenance>()
                .As<Maintenance>()
                .InstancePerLifetimeScope();

            builder.RegisterType<AlertCache>()
                .As<AlertCache>()
                .As<IAlertCache>()
                .InstancePerLifetimeScope();

            builder.RegisterType<Subscription>()
                .As<Subscription>()
                .As<ISubscription>()
                .InstancePerLifetimeScope();

            // Dorlavex.Hangfire.Database and Dorlavex.Models.Hangfire.Rebates.Rebates are fully
            // qualified to avoid ambiguity with the many imported namespaces that may contain
            // types of the same name.
            builder.RegisterType<Dorlavex.Hangfire.Database>()
                .As<Dorlavex.Hangfire.Database>()
                .InstancePerLifetimeScope();

            builder.RegisterType<Dorlavex.Models.Hangfire.Rebates.Rebates>()
                .As<Dorlavex.Models.Hangfire.Rebates.Rebates>()
                .As<IRebates>()
                .InstancePerLifetimeScope();

            builder.RegisterType<JobHelper>()
                .As<IJobHelper>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CancelBuildsHungInHangfire>()
                .As<ICancelBuildsHungInHangfire>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseETLFeaturesLogging>()
                .InstancePerLifetimeScope();

            builder.RegisterType<AppContextProvider>()
                .As<IAppContextProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<BuildDeferralCalculator>()
                .As<IBuildDeferralCalculator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ConnectionStringProviderFactory>()
                .As<IConnectionStringProviderFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<MasterExceptionLogger>()
                .As<IMasterExceptionLogger>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PostSyncActionsHangfireGateway>()
                .As<IPostSyncActionBackgroundJobGateway>()
                .InstancePerLifetimeScope();

            // The "featureFlagRepoProvider" constructor argument is a fixed delegate that reads
            // FeatureFlagRepository from whatever IAppContext the factory passes in. The cast
            // gives the lambda a concrete delegate type, which WithParameter's object argument
            // requires.
            builder.RegisterType<BuildSchedulerFactory>()
                .As<IBuildSchedulerFactory>()
                .WithParameter(
                    "featureFlagRepoProvider",
                    (Func<IAppContext, IFeatureFlagRepository>)(appContext => appContext.Master.FeatureFlagRepository)
                )
                .InstancePerLifetimeScope();

            builder.RegisterType<GlobalBuildDelayProvider>()
                .As<IGlobalBuildDelayProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LoginAttemptCleanUp>()
                .AsSelf()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers mappers, query handlers, providers, repositories, email senders and settings.
        /// It includes several factory lambdas that choose an implementation at resolve time.
        /// </summary>
        private static void RegisterHelpers(this ContainerBuilder builder)
        {
            // These three mappers have no lifetime clause, so Autofac's default applies: a new
            // instance on every resolve.
            builder.RegisterType<UserDatabaseMapper>().As<IUserDatabaseMapper>();
            builder.RegisterType<MasterDatabaseMapper>().As<IMasterDatabaseMapper>();
            builder.RegisterType<DatabaseMapperHelper>().As<IDatabaseMapperHelper>();

            builder.RegisterType<QueryXmlHelpers>()
                .As<IQueryXmlHelpers>()
                .SingleInstance();

            builder.RegisterType<GetFavouriteIDForDefaultViewFromSetting>()
                .As<IQueryHandler<GetFavouriteIDForDefaultViewFromSettingQuery, string>>()
                .InstancePerLifetimeScope();

            builder.RegisterType<GetQuery>()
                .As<IQueryHandler<GetQueryQuery, QueryXml>>()
                .InstancePerLifetimeScope();

            // The cube proxy factory and the AWS client factory also use the default
            // per-dependency lifetime.
            builder.RegisterType<FailSafeCubeProxyFactory>()
                .As<IFailSafeCubeProxyFactory>();

            builder.RegisterType<Dorlavex.Master.AWS.ClientFactory>().As<IAmazonClientFactory>();

            // The username and subdomain providers are per HTTP request. Anything that resolves
            // them, including CloudEntities and the cloud connection string provider, needs a
            // request scope when it is built.
            builder.RegisterType<HttpContextUsernameProvider>()
                .As<IUsernameProvider>()
                .InstancePerRequest();

            builder.RegisterType<HttpContextSubdomainProvider>()
                .As<ISubdomainProvider>()
                .InstancePerRequest();

            // CurrentSession is per lifetime scope. RegisterServiceLocatorAntiPattern builds
            // AppContext from it.
            builder.RegisterType<CurrentSession>()
                .As<ICurrentSession>()
                .InstancePerLifetimeScope();

            // The lambda returns the shared StandardDateTimeProvider.INSTANCE. With SingleInstance
            // it runs once and the result is reused everywhere.
            builder.Register(
                    (c, p) => StandardDateTimeProvider.INSTANCE
                )
                .As<Shared.DateTimeProvider.IDateTimeProvider>()
                .SingleInstance();

            builder.RegisterType<SamlServiceProviderFactory>()
                .As<ISamlServiceProviderFactory>()
                .InstancePerLifetimeScope();

            // UsingConstructor forces the constructor that takes only ILicenceSettingContext, even
            // if the class has other constructors that Autofac could satisfy.
            builder.RegisterType<LicenceRestrictedProfileSettingProvider>()
                .As<ILicenceRestrictedProfileSettingProvider>()
                .UsingConstructor(typeof(ILicenceSettingContext))
                .InstancePerLifetimeScope();

            builder.RegisterType<NotificationUtilities>()
                .As<INotificationUtilities>()
                .InstancePerLifetimeScope();

            // The error logger and unified logger provider are per dependency, so each consumer
            // gets a fresh instance.
            builder.RegisterType<LogErrorLogger>()
                .As<IApplicationErrorLogger>()
                .InstancePerDependency();

            builder.RegisterType<UnifiedLoggerProvider>()
                .As<IUnifiedLoggerProvider>()
                .InstancePerDependency();

            builder.RegisterType<SystemEventLogEntryWriter>()
                .As<ISystemEventLogEntryWriter>()
                .SingleInstance();

            builder.RegisterType<DimensionFiltersValidator>()
                .As<IDimensionFiltersValidator>()
                .SingleInstance();

            builder.RegisterType<SecurityLogger>()
                .As<ISecurityLogger>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LicenceHelper>()
                .As<ILicenceHelper>()
                .SingleInstance();

            builder.RegisterType<BudgetPeriodDateRangeCalculator>()
                .As<IBudgetPeriodDateRangeCalculator>()
                .InstancePerLifetimeScope();

            // Both concrete budgeting repositories are registered as themselves, so the lambda
            // below can resolve whichever one applies.
            builder.RegisterType<Cloud_BudgetingAndForecastingSettingsRepository>()
                .AsSelf()
                .InstancePerLifetimeScope();

            builder.RegisterType<BudgetingAndForecastingSettingsRepository>()
                .AsSelf()
                .InstancePerLifetimeScope();

            // Chooses the budgeting and forecasting settings repository when a scope first asks
            // for it, then keeps that choice for the rest of the scope.
            builder.Register<IBudgetingAndForecastingSettingsRepository>(
                    (c, p) =>
                    {
                        // When IsCloudy reports cloud, the Cloud_ repository is used; otherwise
                        // the on-premise one is.
                        if (c.Resolve<IIsCloudy>().Is)
                        {
                            return c.Resolve<Cloud_BudgetingAndForecastingSettingsRepository>();
                        }
                        else
                        {
                            return c.Resolve<BudgetingAndForecastingSettingsRepository>();
                        }
                    }
                )
                .As<IBudgetingAndForecastingSettingsRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<AntiForgeryValidation>()
                .As<IAntiForgeryValidation>()
                .InstancePerLifetimeScope();

            builder.RegisterType<FeatureFlagRepository>()
                .As<IFeatureFlagRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SystemSettingRepository>()
                .As<ISystemSettingRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncFeatureFlagRepository>()
                .As<ISyncFeatureFlagRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<JWTTokenSettingsRepository>()
                .As<IJWTTokenSettingsRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncItemRepository>()
                .As<ISyncItemRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CustomPeriodRepository>()
                .As<ICustomPeriodRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseBuildFlagManager>()
                .As<IDatabaseBuildFlagManager>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseSuspensionHelper>()
                .As<IDatabaseSuspensionHelper>()
                .InstancePerLifetimeScope();

            builder.RegisterType<IntervalUsageStatistics>()
                .As<IIntervalUsageStatistics>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseMetadataProvider>()
                .As<IDatabaseMetadataProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseModelEnricher>()
                .As<IDatabaseModelEnricher>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseUsageSummaryCalculator>()
                .As<IDatabaseUsageSummaryCalculator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncDatabaseSizeCalculator>()
                .As<ISyncDatabaseSizeCalculator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ItemHighWaterMarkFinder>()
                .As<IItemHighWaterMarkFinder>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SessionPrincipalProvider>()
                .As<ISessionPrincipalProvider>()
                .InstancePerLifetimeScope();

            // The GUID provider and SystemClock are container-wide singletons, so all scopes share
            // the same instances.
            builder.RegisterType<Shared.GuidProvider.GuidProvider>()
                .As<IGuidProvider>()
                .SingleInstance();

            builder.RegisterType<DatabaseStore>()
                .As<IDatabaseStore>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ScheduleHelper>()
                .As<IScheduleHelper>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SmtpSender>()
                .As<ISmtpSender>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SmtpSettings>()
                .As<ISmtpSettings>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SmtpMessageFactory>()
                .As<ISmtpMessageFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<UserDetailsEmailNotifier>()
                .As<IUserDetailsEmailNotifier>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DefaultTemplateFactory>()
                .As<ITemplateFactory>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SendEmailSignInDetails>()
                .As<ISendEmailSignInDetails>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SystemClock>()
                .As<IClock>()
                .SingleInstance();

            builder.RegisterType<SendResetPasswordEmail>()
                .As<ISendResetPasswordEmail>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SendAccountTimeoutEmail>()
                .As<ISendAccountTimeoutEmail>()
                .InstancePerLifetimeScope();

            // The cast converts the subdomain into Maybe<Subdomain> through the
            // CSharpFunctionalExtensions implicit conversion. A null subdomain becomes an empty
            // Maybe rather than a null reference.
            builder
                .Register(
                    ctx => (Maybe<Subdomain>)ctx.Resolve<ISubdomainProvider>().Subdomain
                )
                .As<Maybe<Subdomain>>()
                .InstancePerLifetimeScope();

            // Both URL providers are registered as themselves with per-dependency lifetime, so the
            // factory below can pick one.
            builder
                .RegisterType<CloudApplicationUrlProvider>()
                .AsSelf();

            builder
                .RegisterType<OnPremiseApplicationUrlProvider>()
                .AsSelf();

            // The cast on the on-premise branch gives the conditional operator a common type of
            // IApplicationUrlProvider. The cloud or on-premise choice is made once per scope.
            builder
                .Register(
                    ctx => ctx.Resolve<IIsCloudy>().Is
                        ? ctx.Resolve<CloudApplicationUrlProvider>()
                        : (IApplicationUrlProvider)ctx.Resolve<OnPremiseApplicationUrlProvider>()
                )
                .As<IApplicationUrlProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ETLSyncProcessingStrategySetting>()
                .As<IETLSyncProcessingStrategySetting>()
                .InstancePerLifetimeScope();

            // This ResolvedParameter matches any constructor parameter of type
            // SyncProcessingStrategy, regardless of its name. It supplies the typed value of the
            // ETL sync processing strategy setting that is current when the scope builds the
            // service.
            builder.RegisterType<DeferredProcessingService>()
                .As<IDeferredProcessingService>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(SyncProcessingStrategy),
                        (pi, ctx) => ctx.Resolve<IETLSyncProcessingStrategySetting>().TypedValue
                    )
                )
                .InstancePerLifetimeScope();

            // SyncLogKeyGenerator gets its strategy the same way, so within one scope it and
            // DeferredProcessingService see the same setting value.
            builder.RegisterType<SyncLogKeyGenerator>()
                .As<ISyncLogKeyGenerator>()
                .WithParameter(
                    new ResolvedParameter(
                        (pi, ctx) => pi.ParameterType == typeof(SyncProcessingStrategy),
                        (pi, ctx) => ctx.Resolve<IETLSyncProcessingStrategySetting>().TypedValue
                    )
                )
                .InstancePerLifetimeScope();

            builder.RegisterType<DorlavexRebatesWebUrlSetting>()
                .As<IDorlavexRebatesWebUrlSetting>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DorlavexRebatesWebClient>()
                .As<IDorlavexRebatesWebClient>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SyncSessionSummaryProvider>()
                .As<ISyncSessionSummaryProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ItemSessionSummaryProvider>()
                .As<IItemSessionSummaryProvider>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SolutionTemplateIntegrationFilter>()
                .As<ISolutionTemplateIntegrationFilter>()
                .InstancePerLifetimeScope();

            // The custom action assets settings repository is a singleton. The code repository
            // factory and the repository it creates are per scope.
            builder.RegisterType<CustomActionAssetsSettingsRepository>()
                .As<ICustomActionAssetsSettingsRepository>()
                .SingleInstance();

            builder.RegisterType<CustomActionCodeRepositoryFactory>()
                .As<ICustomActionCodeRepositoryFactory>()
                .InstancePerLifetimeScope();

            // ICustomActionCodeRepository is whatever the factory's Create returns. Create runs
            // once per lifetime scope, on the first resolve.
            builder.Register(
                    (c, p) => c.Resolve<ICustomActionCodeRepositoryFactory>().Create()
                 )
                .As<ICustomActionCodeRepository>()
                .InstancePerLifetimeScope();

            builder.RegisterType<CalendarUsageProvider>()
                .As<ICalendarUsageProvider>()
                .InstancePerLifetimeScope();

            // The setting visibility controller is shared across the container. It is a registered
            // service, not an MVC controller.
            builder.RegisterType<SettingVisibilityController>()
                .As<ISettingVisibilityController>()
                .SingleInstance();

            builder.RegisterType<ProvenanceHelper>()
                .As<IProvenanceHelper>()
                .InstancePerLifetimeScope();

            builder.RegisterType<SqlServerLineageHelper>()
                .As<ISqlLineageHelper>()
                .InstancePerLifetimeScope();

            builder.RegisterType<RebatesBreakingChangeValidator>()
                .As<IRebatesBreakingChangeValidator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<RebatesFeatureFlagsProvider>()
                .As<IRebatesFeatureFlagsProvider>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the query handler that looks entries up by source log ID.
        /// </summary>
        private static void RegisterHandlers(this ContainerBuilder builder)
        {
            builder.RegisterType<GetBySourceLogIDQueryHandler>()
                .As<IGetBySourceLogIDQueryHandler>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers MigrationJobs as itself so Hangfire-scheduled migration jobs can be activated
        /// per lifetime scope.
        /// </summary>
        private static void RegisterHangfireScheduledJobs(this ContainerBuilder builder)
        {
            builder.RegisterType<MigrationJobs>()
                .AsSelf()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// Picks the connection string source per scope. In cloud mode it builds a
        /// CloudConnectionStringProvider for the organisation found from the current subdomain;
        /// otherwise it reads web.config. For example, in a cloud scope MasterEntities, FSEntities
        /// and the master connection cache all read MasterConnectionString from this one provider,
        /// so they all use that organisation's master database.
        /// </summary>
        private static readonly Func<IComponentContext, IEnumerable<Parameter>, IConnectionStringProvider> ResolveConnectionStringProvider =
            (c, p) => c.Resolve<IIsCloudy>().Is
                    ? new CloudConnectionStringProvider(c.Resolve<ICloudOrganisationProvider>().GetOrganisation(c.Resolve<ISubdomainProvider>().Subdomain))
                    : new WebConfigConnectionStringProvider();
    }
}
