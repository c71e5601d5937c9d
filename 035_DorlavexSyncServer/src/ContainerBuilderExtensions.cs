/*
 * Wires the sync server's entity sets, log caches, repositories and command pipelines into an
 * Autofac container. RegisterSyncServerFunctions is the entry point: it maps the entity context
 * and its sets, registers caches, repositories and data-pool services, then calls one private
 * helper per command to register its handler and decorator chain. Each handler, repository and set
 * is registered per lifetime scope, so services resolved in one scope share one instance of each
 * dependency. ISyncEntities is not registered here, so it must be registered elsewhere or
 * resolving anything that needs it fails.
 */
using Autofac;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Sync.Server.Services;
using Dorlavex.Sync.Server.Source;
using Dorlavex.Sync.Server.Source.SyncCancel;
using System.Data.Entity;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.Item.SyncEnd;
using Dorlavex.Sync.Server.Item.SyncFail;
using Dorlavex.Sync.Server.Source.SyncEnd;
using Dorlavex.Sync.Server.Source.SyncFail;
using Shared.CQS;
using Dorlavex.Sync.Server.Source.SyncStart;
using Shared.Validation;
using Dorlavex.Sync.Server.Item.Columns;
using Dorlavex.Sync.Server.UploadSession;

namespace Dorlavex.Sync.Server {
	/// <summary>
	/// 	Dependency injection builder extensions (Autofac)
	///
    /// </summary>
	public static class ContainerBuilderExtensions {

        /// <summary>
        /// 	Registers services for source sync (must have a database connection registered in the container)
        ///
        /// </summary>
        /// <param name="builder"> Builder
        ///
        /// </param>
        public static void RegisterSyncServerFunctions(this ContainerBuilder builder) {
            // ISyncDbContext is the very object resolved as ISyncEntities in the current scope, so
            // the unit-of-work decorators keyed on ISyncDbContext act on the same context the sets
            // below come from.
            builder.Register(ctx => ctx.Resolve<ISyncEntities>()).As<ISyncDbContext>().InstancePerLifetimeScope();

            // Each set is taken from the ISyncEntities resolved in the calling scope rather than
            // created anew, so repositories that take an IDbSet work against that scope's context
            // and see its pending changes.
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().EFSourceLogs).As<IDbSet<EFSourceLog>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().EFSources).As<IDbSet<EFSource>>().InstancePerLifetimeScope();

            builder.Register(ctx => ctx.Resolve<ISyncEntities>().EFItemLogs).As<IDbSet<EFItemLog>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().EFItems).As<IDbSet<EFItem>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().ItemProcessingTasks).As<IDbSet<EFItemProcessingTask>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().SourceProcessingTasks).As<IDbSet<EFSourceProcessingTask>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().UploadSessions).As<IDbSet<EFUploadSession>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().ItemUploadSessions).As<IDbSet<EFItemUploadSession>>().InstancePerLifetimeScope();
            // Entities.Column is qualified by namespace, which keeps this entity type distinct
            // from any other Column type brought in by the using directives.
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().Columns).As<IDbSet<Entities.Column>>().InstancePerLifetimeScope();
            builder.Register(ctx => ctx.Resolve<ISyncEntities>().UploadSessionIssues).As<IDbSet<EFUploadSessionIssue>>().InstancePerLifetimeScope();

            // Each closed generic interface gets its own implementation, so
            // ISessionLogCache<EFSourceLog> and ISessionLogCache<EFItemLog> resolve to different
            // classes.
            builder.RegisterType<SourceLogCache>().As<ISessionLogCache<EFSourceLog>>().InstancePerLifetimeScope();
            builder.RegisterType<ItemLogCache>().As<ISessionLogCache<EFItemLog>>().InstancePerLifetimeScope();

            // The item-log repository is the class spelled ItemLogReadonlyRepository, with a
            // lowercase o.
            builder.RegisterType<SourceLogReadOnlyRepository>().As<ISessionLogReadOnlyRepository<EFSourceLog>>().InstancePerLifetimeScope();
            builder.RegisterType<ItemLogReadonlyRepository>().As<ISessionLogReadOnlyRepository<EFItemLog>>().InstancePerLifetimeScope();

            builder.RegisterType<DataPool>().As<IDataPool>().InstancePerLifetimeScope();
			builder.RegisterType<DataLineageAPI>().As<IDataLineageAPI>().InstancePerLifetimeScope();
            builder.RegisterType<SyncItemDatabaseObjectRepository>().As<ISyncItemDatabaseObjectRepository>().InstancePerLifetimeScope();
            // AsSelf means consumers must ask for the concrete SyncItemForDataQueryFactory type;
            // no interface resolves to it.
            builder.RegisterType<SyncItemForDataQueryFactory>().AsSelf().InstancePerLifetimeScope();

            // The helpers register separate command types, so their order relative to each other
            // does not matter; only the order of decorators within one helper does.
            RegisterSourceSyncStartHandler(builder);
            RegisterSourceSyncEndHandler(builder);
			RegisterSourceSyncFailHandler(builder);
			RegisterItemSyncEndHandler(builder);
			RegisterItemSyncFailHandler(builder);

            RegisterRepositories(builder);
            RegisterInterimContexts(builder);
            RegisterUpdateColumnMappingsHandler(builder);

            // This helper is registered per scope like the rest.
            builder.RegisterType<DeferredProcessingCancellationHelper>().As<IDeferredProcessingCancellationHelper>().InstancePerLifetimeScope();
        }

		/// <summary>
		/// 	Adds supports to register the source sync start handler
		///
        /// </summary>
        /// <param name="builder"> Container builder
        ///
        /// </param>
        private static void RegisterSourceSyncStartHandler(this ContainerBuilder builder) {
			// Registered under the same service type the validation decorator can take; a second
			// validator for this command would mean a lone resolve returns only the last one
			// registered.
			builder.RegisterType<SourceSyncStartCommandValidator>()
				.As<ICommandValidator<SourceSyncStartCommand>>().InstancePerLifetimeScope();

			// Decorators apply in registration order, so the first one wraps the handler directly
			// and the last is outermost. The call chain here runs validation, then
			// DeferredProcessingCancelDuplicateSyncDecorator, then
			// SessionCreationUnitOfWorkDecorator, then AncilliaryDataPurgeDecorator, then the
			// handler. Reordering these lines changes which steps run before the session's unit of
			// work.
			builder.RegisterDecorator<AncilliaryDataPurgeDecorator, ICommandHandler<SourceSyncStartCommand>>();
			builder.RegisterDecorator<SessionCreationUnitOfWorkDecorator<SourceSyncStartCommand, EFSourceLog>, ICommandHandler<SourceSyncStartCommand>>();
			builder.RegisterDecorator<DeferredProcessingCancelDuplicateSyncDecorator, ICommandHandler<SourceSyncStartCommand>>();
			builder.RegisterDecorator<SourceSyncStartCommandValidationDecorator, ICommandHandler<SourceSyncStartCommand>>();

            // Registering the handler after its decorators is fine, because decorators are applied
            // when the service is resolved, not when it is registered.
            builder.RegisterType<SourceSyncStartCommandHandler>()
                .As<ICommandHandler<SourceSyncStartCommand>>().InstancePerLifetimeScope();
		}

        /// <summary>
        /// 	Adds supports to register the source sync end handler
        ///
        /// </summary>
        /// <param name="builder"> Container builder
        ///
        /// </param>
        private static void RegisterSourceSyncEndHandler(this ContainerBuilder builder) {
            builder.RegisterType<SyncEndCommandHandler>()
                .As<ICommandHandler<SyncEndCommand>>().InstancePerLifetimeScope();

            // With registration order deciding nesting, the unit of work wraps the handler alone,
            // and the truncate and master-log decorators run outside it.
            // SyncTerminationNotificationDecorator, registered last, is outermost and is the first
            // to receive the command.
            builder.RegisterDecorator<CommandUnitOfWorkDecorator<SyncEndCommand, ISyncDbContext>,  ICommandHandler<SyncEndCommand>>();
            builder.RegisterDecorator<FailSafeTruncateSourceLogsDecorator,                          ICommandHandler<SyncEndCommand>>();
            builder.RegisterDecorator<FailSafeCreateMasterLogDecorator<SyncEndCommand>,             ICommandHandler<SyncEndCommand>>();
            builder.RegisterDecorator<SyncTerminationNotificationDecorator<SyncEndCommand>,         ICommandHandler<SyncEndCommand>>();        
        }

        /// <summary>
        /// 	Adds supports to register the source sync fail handler
        ///
        /// </summary>
        /// <param name="builder"> Container builder
        ///
        /// </param>
        private static void RegisterSourceSyncFailHandler(this ContainerBuilder builder) {
            builder.RegisterType<SyncFailCommandHandler>()
                .As<ICommandHandler<SyncFailCommand>>().InstancePerLifetimeScope();

            // The unit of work wraps only the handler. The master-log and notification decorators
            // run outside it.
            builder.RegisterDecorator<CommandUnitOfWorkDecorator<SyncFailCommand, ISyncDbContext>,  ICommandHandler<SyncFailCommand>>();
			builder.RegisterDecorator<FailSafeCreateMasterLogDecorator<SyncFailCommand>,            ICommandHandler<SyncFailCommand>>();
            builder.RegisterDecorator<SyncTerminationNotificationDecorator<SyncFailCommand>,        ICommandHandler<SyncFailCommand>>();
            // Registered last, so it is outermost: whatever it does with exceptions applies to
            // those raised by every layer beneath it, including the unit of work.
            builder.RegisterDecorator<ExceptionSuppressionDecorator,                                ICommandHandler<SyncFailCommand>>();
        }

        /// <summary>
        /// 	Adds supports to register the item sync end handler
        ///
        /// </summary>
        /// <param name="builder"> Container builder
        ///
        /// </param>
        private static void RegisterItemSyncEndHandler(this ContainerBuilder builder) {
            builder.RegisterType<ItemSyncEndCommandHandler>()
                .As<ICommandHandler<ItemSyncEndCommand>>().InstancePerLifetimeScope();

            // Call order from the outside in is PartStorageCleanUpDecorator,
            // UnprocessedPartsCleanupDecorator, the notification decorator, the unit of work, and
            // then the handler.
            builder.RegisterDecorator<CommandUnitOfWorkDecorator<ItemSyncEndCommand, ISyncDbContext>,          ICommandHandler<ItemSyncEndCommand>>();
            builder.RegisterDecorator<ItemSessionTerminationNotificationDecorator<ItemSyncEndCommand>,          ICommandHandler<ItemSyncEndCommand>>();
            builder.RegisterDecorator<UnprocessedPartsCleanupDecorator<ItemSyncEndCommand>,                     ICommandHandler<ItemSyncEndCommand>>();
            builder.RegisterDecorator<PartStorageCleanUpDecorator<ItemSyncEndCommand>,                          ICommandHandler<ItemSyncEndCommand>>();
        }

        /// <summary>
        /// 	Adds supports to register the item sync fail handler
        ///
        /// </summary>
        /// <param name="builder"> Container builder
        ///
        /// </param>
        private static void RegisterItemSyncFailHandler(this ContainerBuilder builder) {
            builder.RegisterType<ItemSyncFailCommandHandler>().As<ICommandHandler<ItemSyncFailCommand>>().InstancePerLifetimeScope();

            // Same layering as item sync end but without the unprocessed-parts step:
            // PartStorageCleanUpDecorator is outermost and the unit of work sits directly around
            // the handler.
            builder.RegisterDecorator<CommandUnitOfWorkDecorator<ItemSyncFailCommand, ISyncDbContext>,         ICommandHandler<ItemSyncFailCommand>>();
            builder.RegisterDecorator<ItemSessionTerminationNotificationDecorator<ItemSyncFailCommand>,         ICommandHandler<ItemSyncFailCommand>>();
            builder.RegisterDecorator<PartStorageCleanUpDecorator<ItemSyncFailCommand>,                         ICommandHandler<ItemSyncFailCommand>>();
        }

        /// <summary>
        /// Handler and pipeline for UpdateColumnMappingsCommand, which carries two validators for
        /// that one command.
        /// </summary>
        private static void RegisterUpdateColumnMappingsHandler(this ContainerBuilder builder) {
            builder.RegisterType<UpdateColumnMappingsItemValidator>()
                .As<ICommandValidator<UpdateColumnMappingsCommand>>().InstancePerLifetimeScope();

            // A second registration under the same validator service: resolving
            // IEnumerable<ICommandValidator<UpdateColumnMappingsCommand>> yields both, while a
            // single resolve gets only this later one.
            builder.RegisterType<UpdateColumnMappingsColumnValidator>()
                .As<ICommandValidator<UpdateColumnMappingsCommand>>().InstancePerLifetimeScope();

            builder.RegisterType<UpdateColumnMappingsCommandHandler>().As<ICommandHandler<UpdateColumnMappingsCommand>>().InstancePerLifetimeScope();

            builder.RegisterDecorator<CommandUnitOfWorkDecorator<UpdateColumnMappingsCommand, ISyncEntities>,   ICommandHandler<UpdateColumnMappingsCommand>>();
            builder.RegisterDecorator<UpdateColumnMappingsValidationDecorator,                                  ICommandHandler<UpdateColumnMappingsCommand>>();
        }

        /// <summary>
        /// Holds only the upload-session repository.
        /// </summary>
        private static void RegisterRepositories(this ContainerBuilder builder) {
            builder.RegisterType<UploadSessionsRepository>().As<IUploadSessionsRepository>().InstancePerLifetimeScope();
        }

        /// <summary>
        /// Registers the interim source and item repositories, each per lifetime scope.
        /// </summary>
        private static void RegisterInterimContexts(this ContainerBuilder builder) {
            builder.RegisterType<InterimSourceRepository>().As<IInterimSourceRepository>().InstancePerLifetimeScope();
            builder.RegisterType<InterimItemRepository>().As<IInterimItemRepository>().InstancePerLifetimeScope();
        }
    }
}
