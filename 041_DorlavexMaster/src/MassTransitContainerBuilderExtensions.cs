/*
 * Registers a MassTransit bus in an Autofac container. The bus runs either in memory or on Amazon
 * SQS, and SQS can point at a local LocalStack emulator or at a real AWS region. Both transports
 * then get the same setup, in the same order: the delayed scheduler, the error and dead-letter
 * queue name formatters, logging filters on sends, the receive endpoints, and the bus observers.
 * Item and source processing each get one endpoint, partitioned on the message's ServerPartition
 * so that tasks for one partition key are not consumed at the same time. A separate coordination
 * endpoint hosts every completion, failure and eligibility consumer on one queue.
 */
using Amazon.Runtime;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MassTransit;
using MassTransit.Middleware;
using Shared.Algorithms.Prime;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Server.Exceptions;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master;

public static class MassTransitContainerBuilderExtensions
{
    /// <summary>
    /// Used as the interval delta of exponential redelivery on every endpoint. The minimum and
    /// maximum delays come from each endpoint's own configuration.
    /// </summary>
    private static TimeSpan REDELIVERY_DELAY_INTERVAL_DELTA = TimeSpan.FromSeconds(15);
    
    /// <summary>
    /// Used as both the access key and the secret key when talking to LocalStack.
    /// </summary>
    private const string LOCALSTACK = "localstack";

    /// <summary>
    /// MassTransit is configured on a separate ServiceCollection. Its registrations reach Autofac
    /// only when Populate copies them into the builder at the end.
    /// </summary>
    public static void RegisterMassTransitBus(this ContainerBuilder builder, IMassTransitSection config)
    {
        var services = new ServiceCollection();

        services.AddMassTransit(configure =>
        {
            configure.AddDelayedMessageScheduler();

            // The in-memory branch only skips host and credential setup. The four configuration
            // calls below must stay identical to the SQS branch so that both transports behave
            // alike.
            if (config.InMemoryBusEnabled)
            {
                configure.UsingInMemory((context, busConfig) =>
                {
                    busConfig.UseDelayedMessageScheduler();

                    ConfigureDeadLetterAndErrorQueueNames(busConfig.SendTopology, config);
                    ConfigureSendPipeline(busConfig);
                    RegisterReceiveEndpoints(busConfig, context, config);
                    ConfigureObservers(busConfig);
                });
            }
            else
            {
                configure.UsingAmazonSqs((context, busConfig) =>
                {
                    if (config.LocalstackEnabled)
                    {
                        busConfig.Host(new UriBuilder("amazonsqs", "localhost", config.LocalstackPort).Uri, host =>
                        {
                            host.AccessKey(LOCALSTACK);
                            host.SecretKey(LOCALSTACK);
                            host.Config(new Amazon.SQS.AmazonSQSConfig
                            {
                                ServiceURL = $"http://localhost:{config.LocalstackPort}"
                            });
                        });
                    }
                    else
                    {
                        // Real AWS: a named local profile is used when
                        // AppDirectives.UseIntegrationAwsProfile is set, and otherwise the
                        // credentials of the EC2 instance profile.
                        busConfig.Host(config.RemoteBusHostRegion, host =>
                        {
                            if (AppDirectives.UseIntegrationAwsProfile)
                            {
                                var integrationTestAwsCredentials = AWS.GetAwsCredentials.ForLocalProfile(
                                    "dorlavex-dev-ninja-integration-tests");

                                host.Credentials(integrationTestAwsCredentials);
                            }
                            else
                            {
                                host.Credentials(new InstanceProfileAWSCredentials());
                            }
                        });
                    }
                    // Applied after the host is configured, matching the in-memory branch.
                    busConfig.UseDelayedMessageScheduler();

                    ConfigureDeadLetterAndErrorQueueNames(busConfig.SendTopology, config);
                    ConfigureSendPipeline(busConfig);
                    RegisterReceiveEndpoints(busConfig, context, config);
                    ConfigureObservers(busConfig);
                });
            }
        });

        // Consumers are registered on the Autofac builder before the MassTransit services are
        // populated into it.
        builder.RegisterConsumers();
        builder.Populate(services);
    }

    private static void ConfigureDeadLetterAndErrorQueueNames(
        ISendTopologyConfigurator configurator,
        IMassTransitSection config)
    {
        // Both formatters receive the whole configuration section, so the error and dead-letter
        // queue names are derived from configuration and not from MassTransit's defaults.
        configurator.ErrorQueueNameFormatter = new CustomErrorQueueNameFormatter(config);
        configurator.DeadLetterQueueNameFormatter = new CustomDeadLetterQueueNameFormatter(config);
    }

    private static void ConfigureSendPipeline(ISendPipelineConfigurator configurator)
    {
        // Only sends of these three message types pass through a logging filter; other message
        // types are sent without one.
        configurator.ConfigureSend(sendConfigurator =>
        {
            // logging filters for message sends
            sendConfigurator.UseFilter(new LoggingSendContextFilter<ProcessingTaskStatusChangedEvent>());
            sendConfigurator.UseFilter(new LoggingSendContextFilter<IProcessingTask>());
            sendConfigurator.UseFilter(new LoggingSendContextFilter<CorruptedSessionDetected>());
        });
    }

    /// <summary>
    /// Observers are attached at bus level, so they see bus lifecycle, receive and consume events
    /// for every endpoint.
    /// </summary>
    private static void ConfigureObservers(IBusFactoryConfigurator configurator)
    {
        configurator.ConnectBusObserver(new LoggingBusObserver());
        configurator.ConnectReceiveObserver(new ReceiveObserver());
        configurator.ConnectConsumeObserver(new ConsumeObserver());
    }

    private static void RegisterReceiveEndpoints(
        IReceiveConfigurator configurator,
        IRegistrationContext registrationContext,
        IMassTransitSection massTransitConfiguration)
    {
        // 20 times the server concurrency limit is multiplied to cover the maximum number of messages that could be running in
        // parallel across all end points with the number of desired partitions being equal to the number of servers. This
        // is done because the messages being load balanced still have the load balancer checking for a some concurrency
        // limit each time which adds a small time overhead.
        int defaultItemPartitionCount = massTransitConfiguration.DefaultItemProcessingServerConcurrencyLimit * 20;
        // Worked example: a source concurrency limit of 5 gives 100, which is the value handed to
        // GetNextClosestPrime. If that lookup returns no value, the product 100 is used directly
        // as the partition count.
        int defaultSourcePartitionCount = massTransitConfiguration.DefaultSourceProcessingServerConcurrencyLimit * 20;
        
        // Items are the most numerous processing task type
        RegisterReceiveEndpoints<IConsumer<ProcessItem>, ProcessItem>(
            configurator,
            registrationContext,
            new IEndpointElement[] { massTransitConfiguration.ItemProcessingEndpoint },
            massTransitConfiguration.DefaultEndpointWaitTimeSeconds,
            defaultItemPartitionCount.GetNextClosestPrime().GetValueOrDefault(defaultItemPartitionCount));
        
        // Sources typically don't vastly outnumber Items, but if all servers are locked and all tasks are sources
        // it will multiply by this amount.
        RegisterReceiveEndpoints<IConsumer<ProcessSource>, ProcessSource>(
            configurator,
            registrationContext,
            new IEndpointElement[] { massTransitConfiguration.SourceProcessingEndpoint },
            massTransitConfiguration.DefaultEndpointWaitTimeSeconds,
            defaultSourcePartitionCount.GetNextClosestPrime().GetValueOrDefault(defaultSourcePartitionCount));

        // Source & Item Processing Coordination (Processing WorkItem completion)
        RegisterProcessingCoordinationEndpoint(configurator, registrationContext,
            queueName: massTransitConfiguration.ProcessingCoordinationEndpoint.QueueName,
            concurrentMessageLimit: massTransitConfiguration.ProcessingCoordinationEndpoint.ConcurrentMessageLimit,
            prefetchCount: massTransitConfiguration.DefaultCoordinationPrefetchCount,
            waitTimeSeconds: massTransitConfiguration.DefaultEndpointWaitTimeSeconds,
            retryCount: massTransitConfiguration.ProcessingCoordinationEndpoint.RetryCount,
            retryDelay: TimeSpan.FromSeconds(massTransitConfiguration.ProcessingCoordinationEndpoint.RetryDelaySeconds),
            redeliveryCount: massTransitConfiguration.ProcessingCoordinationEndpoint.RedeliveryCount,
            baseRedeliveryDelay: TimeSpan.FromSeconds(massTransitConfiguration.ProcessingCoordinationEndpoint.BaseRedeliverySeconds),
            maxRedeliveryDelay: TimeSpan.FromSeconds(massTransitConfiguration.ProcessingCoordinationEndpoint.MaxRedeliverySeconds));
    }

    /// <summary>
    /// Creates one partitioner per message type and shares it across every endpoint in the list.
    /// Messages with the same ServerPartition key are therefore serialized even if they arrive on
    /// different queues. Each call currently passes a single endpoint element.
    /// </summary>
    private static void RegisterReceiveEndpoints<TConsumer, TMessage>(
        IReceiveConfigurator configurator,
        IRegistrationContext registrationContext,
        IEnumerable<IEndpointElement> endpointElements,
        ushort defaultWaitTimeSeconds,
        int partitionCount)
        where TConsumer : class, IConsumer
        where TMessage : class, IProcessingTask
    {
        // The receive configurator is cast only to reach CreatePartitioner. The null-forgiving
        // operator means a configurator that is not an IPipeConfigurator<ConsumeContext> causes a
        // NullReferenceException at startup.
        IPartitioner partitioner = (configurator as IPipeConfigurator<ConsumeContext>)!.CreatePartitioner(partitionCount);

        foreach (var endpointElement in endpointElements)
        {
            // The second-based settings from each endpoint element are converted to TimeSpan here
            // before the single-endpoint overload is called.
            RegisterReceiveEndpoint<TConsumer, TMessage>(
                configurator,
                registrationContext,
                endpointElement.QueueName,
                endpointElement.ConcurrentMessageLimit,
                partitioner,
                defaultWaitTimeSeconds,
                endpointElement.RetryCount,
                TimeSpan.FromSeconds(endpointElement.RetryDelaySeconds),
                endpointElement.RedeliveryCount,
                TimeSpan.FromSeconds(endpointElement.BaseRedeliverySeconds),
                TimeSpan.FromSeconds(endpointElement.MaxRedeliverySeconds));
        }
    }

    private static void RegisterReceiveEndpoint<TConsumer, TMessage>(
        IReceiveConfigurator configurator,
        IRegistrationContext registrationContext,
        string queueName,
        int concurrentMessageLimit,
        IPartitioner partitioner,
        ushort waitTimeSeconds,
        int retryCount,
        TimeSpan retryDelay,
        int redeliveryCount,
        TimeSpan baseRedeliveryDelay,
        TimeSpan maxRedeliveryDelay)
        where TConsumer : class, IConsumer
        where TMessage : class, IProcessingTask
    {
        configurator.ReceiveEndpoint(queueName, endpoint =>
        {
            // With consume topology off, no topic subscriptions are created for the consumer's
            // message type, so messages arrive only when sent directly to this queue.
            endpoint.ConfigureConsumeTopology = false;
            endpoint.PublishFaults = false; // delayed redelivery will publish the message's fault itself when no longer able to redeliver

            // A count of zero or less skips the middleware entirely. Redelivery is added before
            // immediate retry, so the in-process retries run first on each delivery, and the
            // message is rescheduled only after those retries are exhausted.
            if (redeliveryCount > 0)
            {
                endpoint.UseDelayedRedelivery(r =>
                {
                    // Redelivery delays grow exponentially from baseRedeliveryDelay by the shared
                    // delta and are capped at maxRedeliveryDelay, for at most redeliveryCount
                    // attempts.
                    r.Exponential(redeliveryCount, baseRedeliveryDelay, maxRedeliveryDelay, REDELIVERY_DELAY_INTERVAL_DELTA);
                });
            }
            
            if (retryCount > 0)
            {
                endpoint.UseMessageRetry(r =>
                {
                    r.Interval(retryCount, retryDelay);
                });
            }

            endpoint.ConcurrentMessageLimit = concurrentMessageLimit;
            // Prefetch is fixed at 10 for item and source endpoints, unlike the coordination
            // endpoint, which takes its prefetch from configuration.
            endpoint.PrefetchCount = 10;

            // WaitTimeSeconds (SQS long polling) applies only to SQS endpoints; in-memory
            // endpoints skip this setting.
            if (endpoint is IAmazonSqsReceiveEndpointConfigurator sqsEndpointConfigurator)
            {
                sqsEndpointConfigurator.WaitTimeSeconds = waitTimeSeconds;
            }

            endpoint.Consumer<TConsumer>(registrationContext, x => // setup specific consumer
            {
                x.Message<TMessage>(m =>
                {
                    // The partition key is the message's own ServerPartition. Messages that map to
                    // the same partition wait for each other, while other partitions run up to the
                    // endpoint's concurrency limit.
                    m.UsePartitioner(
                        partitioner,
                        ctx => ctx.Message.ServerPartition);
                });
            });

            // Open-generic filters are resolved from the registration context for each message
            // type. The switch filter is added before the logging filter.
            endpoint.UseConsumeFilter(typeof(IConsumptionSwitchFilter<>), registrationContext);
            endpoint.UseConsumeFilter(typeof(ILoggingConsumeContextFilter<>), registrationContext);

            // register a filter to log failures to the dead letter queue
            // the DeadLetterTransportFilter is registered by the AmazonSqsReceiveEndpointConfiguration, and must be retained
            endpoint.ConfigureDeadLetter(x =>
            {
                x.UseFilter(new DeadLetterTransportFilter());
                x.UseFilter(new DeadLetterLoggingTransportFilter());
            });
        });
    }

    /// <summary>
    /// Unlike the processing endpoints, this one has no partitioner, and its prefetch count comes
    /// from the caller rather than a fixed value.
    /// </summary>
    private static void RegisterProcessingCoordinationEndpoint(
        IReceiveConfigurator configurator,
        IRegistrationContext registrationContext,
        string queueName,
        int concurrentMessageLimit,
        int prefetchCount,
        ushort waitTimeSeconds,
        int retryCount,
        TimeSpan retryDelay,
        int redeliveryCount,
        TimeSpan baseRedeliveryDelay,
        TimeSpan maxRedeliveryDelay)
    {
        configurator.ReceiveEndpoint(queueName, endpoint =>
        {
            endpoint.ConfigureConsumeTopology = false;
            endpoint.PublishFaults = false; // delayed redelivery will publish the message's fault itself when no longer able to redeliver

            if (redeliveryCount > 0)
            {
                endpoint.UseDelayedRedelivery(r =>
                {
                    // OpenSessionNotFoundException is excluded from redelivery here and from
                    // immediate retry below. A message that raises it fails on its first attempt
                    // and is never retried.
                    r.Ignore<OpenSessionNotFoundException>();
                    r.Exponential(redeliveryCount, baseRedeliveryDelay,
                        maxRedeliveryDelay, REDELIVERY_DELAY_INTERVAL_DELTA);
                });
            }

            if (retryCount > 0)
            {
                endpoint.UseMessageRetry(r =>
                {
                    r.Interval(retryCount, retryDelay);
                    r.Ignore<OpenSessionNotFoundException>();
                });
            }

            endpoint.ConcurrentMessageLimit = concurrentMessageLimit;
            endpoint.PrefetchCount = prefetchCount;

            if (endpoint is IAmazonSqsReceiveEndpointConfigurator sqsEndpointConfigurator)
            {
                sqsEndpointConfigurator.WaitTimeSeconds = waitTimeSeconds;
            }

            // All ten coordination consumers share this one queue, its concurrency limit, and its
            // retry and redelivery policy.
            endpoint.Consumer<IConsumer<SourceProcessingCompleted>>(registrationContext);
            endpoint.Consumer<IConsumer<SourceProcessingFailed>>(registrationContext);
            endpoint.Consumer<IConsumer<SourceUnableToProcess>>(registrationContext);
            endpoint.Consumer<IConsumer<ItemProcessingCompleted>>(registrationContext);
            endpoint.Consumer<IConsumer<ItemProcessingFailed>>(registrationContext);
            endpoint.Consumer<IConsumer<ItemUnableToProcess>>(registrationContext);
            endpoint.Consumer<IConsumer<ItemOrItemTaskNoLongerExistsDetected>>(registrationContext);
            endpoint.Consumer<IConsumer<SourceOrSourceTaskNoLongerExistsDetected>>(registrationContext);
            endpoint.Consumer<IConsumer<DetermineSourceProcessingEligibility>>(registrationContext);
            endpoint.Consumer<IConsumer<EnqueueSourceProcessing>>(registrationContext);

            endpoint.UseConsumeFilter(typeof(IConsumptionSwitchFilter<>), registrationContext);
            // Uses the coordination-specific logging filter in place of the general one used on
            // the processing endpoints.
            endpoint.UseConsumeFilter(typeof(ICoordinationLoggingConsumeContextFilter<>), registrationContext);

            // register a filter to log failures to the dead letter queue
            // the DeadLetterTransportFilter is registered by the AmazonSqsReceiveEndpointConfiguration, and must be retained
            endpoint.ConfigureDeadLetter(x =>
            {
                x.UseFilter(new DeadLetterTransportFilter());
                x.UseFilter(new DeadLetterLoggingTransportFilter());
            });
        });
    }
}
