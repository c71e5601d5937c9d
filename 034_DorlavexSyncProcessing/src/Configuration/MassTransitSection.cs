/*
 * Reads the "massTransit" section of the application config once, when the type is first used, and
 * keeps that object in INSTANCE for the life of the process. Each property reads its XML attribute
 * or nested endpoint element through the ConfigurationSection indexer on every access. The class
 * implements IMassTransitSection, so the formatters and the configuration classes, which copy
 * values out in their constructors, depend on the interface rather than on the config system.
 */
using System;
using System.Configuration;

namespace Dorlavex.Sync.Processing.Configuration
{
    public class MassTransitSection : ConfigurationSection, IMassTransitSection
    {
        /// <summary>
        /// Set only by the static constructor, and never null once the type has initialized.
        /// </summary>
        public static readonly MassTransitSection INSTANCE;

        /// <summary>
        /// Runs once, before the first use of INSTANCE or any other static member. An exception
        /// thrown here reaches callers as a TypeInitializationException, and every later access to
        /// the type fails the same way for the rest of the process, so a bad config stops the
        /// program at first use rather than partway through.
        /// </summary>
        static MassTransitSection()
        {
            // Returns null when no section is registered under this name; otherwise it returns an
            // object of whatever handler type the config declares.
            object config = ConfigurationManager.GetSection("massTransit");

            // Both a missing section and a section declared with a different handler type end up
            // here.
            if(config == null || !(config is MassTransitSection))
            {
                throw new InvalidOperationException("massTransit configuration section is missing or malformed.");
            }

            INSTANCE = (MassTransitSection) config;
        }

        /// <summary>
        /// Private, so no code outside the class can build a second section; the only instance
        /// comes from ConfigurationManager.
        /// </summary>
        private MassTransitSection()
        {

        }

        /// <summary>
        /// These are attribute and element names as they appear in the XML section. Each is shared
        /// by a property's attribute and its indexer lookup, so renaming a constant changes the
        /// config key.
        /// </summary>
        private const string IN_MEMORY_BUS_ENABLED_PROPERTY = "inMemoryBusEnabled";
        private const string LOCALSTACK_ENABLED_PROPERTY = "localstackEnabled";
        private const string LOCALSTACK_PORT_PROPERTY = "localstackPort";
        private const string REMOTE_BUS_HOST_REGION_PROPERTY = "remoteBusHostRegion";
        private const string DEFAULT_ENDPOINT_WAIT_TIME_SECONDS_PROPERTY = "defaultEndpointWaitTimeSeconds";
        private const string DEFAULT_COORDINATION_PREFETCH_COUNT_PROPERTY = "defaultCoordinationPrefetchCount";

        private const string PROCESSING_COORDINATION_ENDPOINT_PROPERTY = "processingCoordinationEndpoint";
        private const string ITEM_PROCESSING_ENDPOINT_PROPERTY = "itemProcessingEndpoint";
        private const string SOURCE_PROCESSING_ENDPOINT_PROPERTY = "sourceProcessingEndpoint";

        private const string DEFAULT_ITEM_PROCESSING_SERVER_CONCURRENCY_LIMIT_PROPERTY = "defaultItemProcessingServerConcurrencyLimit";
        private const string DEFAULT_SOURCE_PROCESSING_SERVER_CONCURRENCY_LIMIT_PROPERTY = "defaultSourceProcessingServerConcurrencyLimit";

        private const string INITIAL_ITEM_DATABASE_BUILD_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY = "initialItemDatabaseBuildInProgressRequeueDelaySeconds";
        private const string INITIAL_SOURCE_DATABASE_BUILD_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY = "initialSourceDatabaseBuildInProgressRequeueDelaySeconds";
        private const string INITIAL_ITEM_PROCESSING_TASK_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY = "initialItemProcessingTaskInProgressRequeueDelaySeconds";
        private const string INITIAL_SOURCE_PROCESSING_TASK_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY = "initialSourceProcessingTaskInProgressRequeueDelaySeconds";

        private const string ERROR_QUEUE_NAME_PROPERTY = "errorQueueName";
        private const string DEAD_LETTER_QUEUE_NAME_PROPERTY = "deadLetterQueueName";

        /// <summary>
        /// Required attributes are checked when GetSection parses the section, so a missing one
        /// throws inside the static constructor.
        /// </summary>
        [ConfigurationProperty(IN_MEMORY_BUS_ENABLED_PROPERTY, IsRequired = true)]
        public bool InMemoryBusEnabled => (bool)this[IN_MEMORY_BUS_ENABLED_PROPERTY];

        [ConfigurationProperty(LOCALSTACK_ENABLED_PROPERTY, IsRequired = true)]
        public bool LocalstackEnabled => (bool)this[LOCALSTACK_ENABLED_PROPERTY];

        /// <summary>
        /// The only optional setting here: if the attribute is omitted, the indexer returns the
        /// property's default instead of failing at load.
        /// </summary>
        [ConfigurationProperty(LOCALSTACK_PORT_PROPERTY, IsRequired = false)]
        public int LocalstackPort => (int)this[LOCALSTACK_PORT_PROPERTY];

        [ConfigurationProperty(REMOTE_BUS_HOST_REGION_PROPERTY, IsRequired = true)]
        public string RemoteBusHostRegion => (string)this[REMOTE_BUS_HOST_REGION_PROPERTY];

        /// <summary>
        /// Parsed as a ushort, so the config value must lie between 0 and 65535.
        /// </summary>
        [ConfigurationProperty(DEFAULT_ENDPOINT_WAIT_TIME_SECONDS_PROPERTY, IsRequired = true)]
        public ushort DefaultEndpointWaitTimeSeconds => (ushort)this[DEFAULT_ENDPOINT_WAIT_TIME_SECONDS_PROPERTY];

        [ConfigurationProperty(DEFAULT_COORDINATION_PREFETCH_COUNT_PROPERTY, IsRequired = true)]
        public int DefaultCoordinationPrefetchCount => (int)this[DEFAULT_COORDINATION_PREFETCH_COUNT_PROPERTY];

        /// <summary>
        /// A nested element rather than an attribute; EndpointElement clamps its redelivery delays
        /// when they are read.
        /// </summary>
        [ConfigurationProperty(PROCESSING_COORDINATION_ENDPOINT_PROPERTY, IsRequired = true)]
        public EndpointElement ProcessingCoordinationEndpoint => (EndpointElement)this[PROCESSING_COORDINATION_ENDPOINT_PROPERTY];

        /// <summary>
        /// The explicit implementation hands out the same element typed as IEndpointElement, while
        /// the public property keeps the concrete EndpointElement.
        /// </summary>
        IEndpointElement IMassTransitSection.ProcessingCoordinationEndpoint => ProcessingCoordinationEndpoint;

        [ConfigurationProperty(ITEM_PROCESSING_ENDPOINT_PROPERTY, IsRequired = true)]
        public EndpointElement ItemProcessingEndpoint => (EndpointElement)this[ITEM_PROCESSING_ENDPOINT_PROPERTY];

        IEndpointElement IMassTransitSection.ItemProcessingEndpoint => ItemProcessingEndpoint;

        [ConfigurationProperty(SOURCE_PROCESSING_ENDPOINT_PROPERTY, IsRequired = true)]
        public EndpointElement SourceProcessingEndpoint => (EndpointElement)this[SOURCE_PROCESSING_ENDPOINT_PROPERTY];

        IEndpointElement IMassTransitSection.SourceProcessingEndpoint => SourceProcessingEndpoint;

        [ConfigurationProperty(DEFAULT_ITEM_PROCESSING_SERVER_CONCURRENCY_LIMIT_PROPERTY, IsRequired = true)]
        public int DefaultItemProcessingServerConcurrencyLimit => (int)this[DEFAULT_ITEM_PROCESSING_SERVER_CONCURRENCY_LIMIT_PROPERTY];

        [ConfigurationProperty(DEFAULT_SOURCE_PROCESSING_SERVER_CONCURRENCY_LIMIT_PROPERTY, IsRequired = true)]
        public int DefaultSourceProcessingServerConcurrencyLimit => (int)this[DEFAULT_SOURCE_PROCESSING_SERVER_CONCURRENCY_LIMIT_PROPERTY];

        /// <summary>
        /// Whole seconds. RequeueConfiguration turns these four values into TimeSpans, so 30
        /// becomes 00:00:30.
        /// </summary>
        [ConfigurationProperty(INITIAL_ITEM_DATABASE_BUILD_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY, IsRequired = true)]
        public int InitialItemDatabaseBuildInProgressRequeueDelaySeconds => (int)this[INITIAL_ITEM_DATABASE_BUILD_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY];

        [ConfigurationProperty(INITIAL_SOURCE_DATABASE_BUILD_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY, IsRequired = true)]
        public int InitialSourceDatabaseBuildInProgressRequeueDelaySeconds => (int)this[INITIAL_SOURCE_DATABASE_BUILD_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY];

        [ConfigurationProperty(INITIAL_ITEM_PROCESSING_TASK_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY, IsRequired = true)]
        public int InitialItemProcessingTaskInProgressRequeueDelaySeconds => (int)this[INITIAL_ITEM_PROCESSING_TASK_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY];

        [ConfigurationProperty(INITIAL_SOURCE_PROCESSING_TASK_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY, IsRequired = true)]
        public int InitialSourceProcessingTaskInProgressRequeueDelaySeconds => (int)this[INITIAL_SOURCE_PROCESSING_TASK_IN_PROGRESS_REQUEUE_DELAY_SECONDS_PROPERTY];

        /// <summary>
        /// Read by CustomErrorQueueNameFormatter and CustomDeadLetterQueueNameFormatter, which
        /// return these names for every queue.
        /// </summary>
        [ConfigurationProperty(ERROR_QUEUE_NAME_PROPERTY, IsRequired = true)]
        public string ErrorQueueName => (string) this[ERROR_QUEUE_NAME_PROPERTY];

        [ConfigurationProperty(DEAD_LETTER_QUEUE_NAME_PROPERTY, IsRequired = true)]
        public string DeadLetterQueueName => (string) this[DEAD_LETTER_QUEUE_NAME_PROPERTY];
    }
}
