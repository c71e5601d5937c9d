/*
 * Sets up the Autofac registrations for sync processing. RegisterConsumers is the only public
 * entry point and calls the private helpers. It binds MassTransit IConsumer<T> services to
 * MessageConsumerDelegator<T> and each IMessageConsumer<T> to its consumer or coordinator, wrapped
 * by decorators. It also registers the settings, queue, partitioning, scheduling and evaluation
 * services those consumers use. Settings and factories are single instances. Most other services
 * get one instance per lifetime scope.
 */
using System;
using System.Threading;
using Autofac;
using Autofac.Builder;
using MassTransit;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Consumers;
using Dorlavex.Sync.Processing.Consumers.FailureHandling;
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Coordination;
using Dorlavex.Sync.Processing.Coordination.Items;
using Dorlavex.Sync.Processing.Coordination.Sources;
using Dorlavex.Sync.Processing.Endpoints;
using Dorlavex.Sync.Processing.PreProcess;
using Dorlavex.Sync.Processing.Preconsume;
using Dorlavex.Sync.Processing.Partitioning;
using Dorlavex.Sync.Processing.Scheduling;
using Dorlavex.Sync.Server;
using Shared.EF.Transactions;

namespace Dorlavex.Sync.Processing
{
	/// <summary>
	/// Each helper is an extension on ContainerBuilder, but RegisterConsumers calls them in the
	/// plain static form.
	/// </summary>
	public static class ContainerBuilderExtensions
	{
		//random is not threadsafe. This fixes it by ensuring that each thread has its own Random instance.
		private static readonly ThreadLocal<Random> s_random = new ThreadLocal<Random>(() => new Random());

		/// <summary>
		/// Call this once per builder. A second call adds every registration again, decorators
		/// included.
		/// </summary>
		public static void RegisterConsumers(this ContainerBuilder builder)
		{
			// Infrastructure goes first, so its generic logging and statistics decorators come
			// before the message-specific decorators added below. Autofac applies decorators in
			// the order they are registered.
			RegisterInfrastructure(builder);
			// With InstancePerLifetimeScope, consumers resolved in the same scope share one
			// LockNameRegistry, and different scopes do not.
			builder.RegisterType<LockNameRegistry>().AsSelf().InstancePerLifetimeScope();
			// MassTransit resolves IConsumer<T>. The message-specific logic is registered
			// separately as IMessageConsumer<T>, so decorators can wrap it without changing what
			// MassTransit sees.
			builder.RegisterType<MessageConsumerDelegator<ProcessItem>>().As<IConsumer<ProcessItem>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<ProcessSource>>().As<IConsumer<ProcessSource>>().InstancePerLifetimeScope();
			builder.RegisterType<ProcessItemConsumer>().As<IMessageConsumer<ProcessItem>>().InstancePerLifetimeScope();
			builder.RegisterType<ProcessSourceConsumer>().As<IMessageConsumer<ProcessSource>>().InstancePerLifetimeScope();
			// Failure handling is registered before the existence check. Because decorators apply
			// in registration order, the existence check ends up outside the failure handling.
			builder.RegisterDecorator<ProcessItemFailureHandlingDecorator, IMessageConsumer<ProcessItem>>();
			builder.RegisterDecorator<ItemCriticalEntitiesExistenceCheckDecorator<ProcessItem>, IMessageConsumer<ProcessItem>>();
			builder.RegisterDecorator<ProcessSourceFailureHandlingDecorator, IMessageConsumer<ProcessSource>>();
			builder.RegisterDecorator<SourceCriticalEntitiesExistenceCheckDecorator<ProcessSource>, IMessageConsumer<ProcessSource>>();
			// SingleInstance means one factory for the whole container, shared by every lifetime
			// scope and thread.
			builder.RegisterType<PreProcessingCheckFactory>().As<IPreProcessingCheckFactory>().SingleInstance();
			builder.RegisterType<SynchronisationFactory>().As<ISynchronisationFactory>().SingleInstance();
			// An open generic registration gives each message type T its own closed
			// ILoggingConsumeContextFilter<T>.
			builder.RegisterGeneric(typeof(LoggingConsumeContextFilter<>)).As(typeof(ILoggingConsumeContextFilter<>)).InstancePerLifetimeScope();
			RegisterCoordinators(builder);
			RegisterExceptionalCoordinators(builder);
			RegisterOtherProcessingRelatedFunctions(builder);
		}

		private static void RegisterInfrastructure(this ContainerBuilder builder)
		{
			// These generic decorators wrap every IMessageConsumer<> service, the coordinators
			// included.
			builder.RegisterGenericDecorator(typeof(ConsumerLoggingDecorator<>), typeof(IMessageConsumer<>));
			builder.RegisterGenericDecorator(typeof(ConsumerStatisticsDecorator<>), typeof(IMessageConsumer<>));
			builder.RegisterGeneric(typeof(CoordinationLoggingConsumeContextFilter<>)).As(typeof(ICoordinationLoggingConsumeContextFilter<>)).InstancePerLifetimeScope();
			builder.RegisterGeneric(typeof(ConsumptionSwitchFilter<>)).As(typeof(IConsumptionSwitchFilter<>)).InstancePerLifetimeScope();
			// The configuration types are single instances, so each is built once and reused for
			// the life of the container.
			builder.RegisterType<MessageSendDelaySettings>().As<IMessageSendDelaySettings>().SingleInstance();
			builder.RegisterType<TaskNotFoundRetrySettings>().As<ITaskNotFoundRetrySettings>().SingleInstance();
			builder.RegisterType<QueueConfiguration>().As<IQueueConfiguration>().SingleInstance();
			builder.RegisterType<ServerPartitionConfiguration>().As<IServerPartitionConfiguration>().SingleInstance();
			builder.RegisterType<RequeueConfiguration>().As<IRequeueConfiguration>().SingleInstance();
			builder.RegisterType<RetryConfiguration>().As<IRetryConfiguration>().SingleInstance();
			builder.RegisterType<ProcessingEndpointProvider>().As<IProcessingEndpointProvider>().InstancePerLifetimeScope();
			builder.RegisterType<FixedDelayRequeueStrategy>().As<IRequeueDelayStrategy>().InstancePerLifetimeScope();
			builder.RegisterType<QueueFacade>().As<IQueueFacade>().InstancePerLifetimeScope();
			// Any constructor parameter of type Random gets the Random of the thread doing the
			// resolving. s_random.Value is read on each activation, so strategies built on
			// different threads never share an instance.
			builder.RegisterType<RoundRobinPerServerPartitionStrategy>().As<IConcurrentPartitionStrategy>().WithParameter((pi, ctx) => pi.ParameterType == typeof(Random), (p, cc) => s_random.Value).InstancePerLifetimeScope();
			builder.RegisterType<DelayedMessageScheduler>().As<IDelayedMessageScheduler>().InstancePerLifetimeScope();
		}

		private static void RegisterCoordinators(this ContainerBuilder builder)
		{
			builder.RegisterType<MessageConsumerDelegator<ItemProcessingCompleted>>().As<IConsumer<ItemProcessingCompleted>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<ItemProcessingFailed>>().As<IConsumer<ItemProcessingFailed>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<ItemUnableToProcess>>().As<IConsumer<ItemUnableToProcess>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<SourceProcessingCompleted>>().As<IConsumer<SourceProcessingCompleted>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<SourceProcessingFailed>>().As<IConsumer<SourceProcessingFailed>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<SourceUnableToProcess>>().As<IConsumer<SourceUnableToProcess>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<DetermineSourceProcessingEligibility>>().As<IConsumer<DetermineSourceProcessingEligibility>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<EnqueueSourceProcessing>>().As<IConsumer<EnqueueSourceProcessing>>().InstancePerLifetimeScope();
			builder.RegisterType<ItemCoordinationLoggingHelper>().As<IItemCoordinationLoggingHelper>().InstancePerLifetimeScope();
			builder.RegisterType<InflightProcessingForSourceInspector>().As<IInflightProcessingForSourceInspector>().InstancePerLifetimeScope();

			// Autofac applies a decorator when the service is resolved, so it can be registered
			// before the coordinator it wraps.
			builder.RegisterDecorator<ItemCriticalEntitiesExistenceCheckDecorator<ItemProcessingFailed>, IMessageConsumer<ItemProcessingFailed>>();
			builder.RegisterType<ItemProcessingFailedCoordinator>().As<IMessageConsumer<ItemProcessingFailed>>().InstancePerLifetimeScope();

			builder.RegisterDecorator<ItemCriticalEntitiesExistenceCheckDecorator<ItemProcessingCompleted>, IMessageConsumer<ItemProcessingCompleted>>();
			builder.RegisterType<ItemProcessingCompletedCoordinator>().As<IMessageConsumer<ItemProcessingCompleted>>().InstancePerLifetimeScope();

			builder.RegisterDecorator<ItemCriticalEntitiesExistenceCheckDecorator<ItemUnableToProcess>, IMessageConsumer<ItemUnableToProcess>>();
			builder.RegisterType<ItemUnableToProcessCoordinator>().As<IMessageConsumer<ItemUnableToProcess>>().InstancePerLifetimeScope();

			// Source-level messages use the source existence check, and item-level messages above
			// use the item check.
			builder.RegisterDecorator<SourceCriticalEntitiesExistenceCheckDecorator<SourceProcessingFailed>, IMessageConsumer<SourceProcessingFailed>>();
			builder.RegisterType<SourceProcessingFailedCoordinator>().As<IMessageConsumer<SourceProcessingFailed>>().InstancePerLifetimeScope();

			builder.RegisterDecorator<SourceCriticalEntitiesExistenceCheckDecorator<SourceProcessingCompleted>, IMessageConsumer<SourceProcessingCompleted>>();
			builder.RegisterType<SourceProcessingCompletedCoordinator>().As<IMessageConsumer<SourceProcessingCompleted>>().InstancePerLifetimeScope();

			builder.RegisterDecorator<SourceCriticalEntitiesExistenceCheckDecorator<SourceUnableToProcess>, IMessageConsumer<SourceUnableToProcess>>();
			builder.RegisterType<SourceUnableToProcessCoordinator>().As<IMessageConsumer<SourceUnableToProcess>>().InstancePerLifetimeScope();

			// These two coordinators have no existence-check decorator. They are still wrapped by
			// the generic logging and statistics decorators.
			builder.RegisterType<SourceProcessingEligibilityCoordinator>().As<IMessageConsumer<DetermineSourceProcessingEligibility>>().InstancePerLifetimeScope();
			builder.RegisterType<EnqueueSourceProcessingCoordinator>().As<IMessageConsumer<EnqueueSourceProcessing>>().InstancePerLifetimeScope();

			// These helpers are used while coordinating sessions and tasks, and each is shared
			// within one lifetime scope.
			builder.RegisterType<OrderedSessionsProvider>().As<IOrderedSessionsProvider>().InstancePerLifetimeScope();
			builder.RegisterType<OrderedProcessingPointer>().As<IOrderedProcessingPointer>().InstancePerLifetimeScope();
			builder.RegisterType<SourceSessionFailureEvaluator>().As<ISourceSessionFailureEvaluator>().InstancePerLifetimeScope();
			// A per-scope factory builds the heartbeat objects, each of which takes a task ID and
			// an interval.
			builder.RegisterType<ProcessingTaskHeartbeatFactory>().As<IProcessingTaskHeartbeatFactory>().InstancePerLifetimeScope();
		}

		private static void RegisterExceptionalCoordinators(this ContainerBuilder builder)
		{
			// These are the same delegator pattern as the coordinators, for messages that report
			// an item, source or task as no longer present.
			builder.RegisterType<MessageConsumerDelegator<ItemOrItemTaskNoLongerExistsDetected>>().As<IConsumer<ItemOrItemTaskNoLongerExistsDetected>>().InstancePerLifetimeScope();
			builder.RegisterType<MessageConsumerDelegator<SourceOrSourceTaskNoLongerExistsDetected>>().As<IConsumer<SourceOrSourceTaskNoLongerExistsDetected>>().InstancePerLifetimeScope();
			// ExceptionalCoordinator serves both message types through two separate registrations.
			// A scope that resolves both services gets two distinct instances.
			builder.RegisterType<ExceptionalCoordinator>().As<IMessageConsumer<ItemOrItemTaskNoLongerExistsDetected>>().InstancePerLifetimeScope();
			builder.RegisterType<ExceptionalCoordinator>().As<IMessageConsumer<SourceOrSourceTaskNoLongerExistsDetected>>().InstancePerLifetimeScope();
		}

		private static void RegisterOtherProcessingRelatedFunctions(this ContainerBuilder builder)
		{
			// Registered here so consumers in the same scope can ask whether an item's stored
			// column mappings differ from its table.
			builder.RegisterType<ColumnMappingEvaluator>().As<IColumnMappingEvaluator>().InstancePerLifetimeScope();
			builder.RegisterType<ProcessingTaskInProgressDetector>().As<IProcessingTaskInProgressDetector>().InstancePerLifetimeScope();
		}
	}
}
