/*
 * Maps one endpoint's XML attributes to typed properties, all required, and reads them through the
 * ConfigurationElement indexer on each access. The two redelivery delays are clamped when read, so
 * an out-of-range value becomes its bound rather than a load error.
 */
using System;
using System.Configuration;

namespace Dorlavex.Sync.Processing.Configuration
{
    public class EndpointElement : ConfigurationElement, IEndpointElement
    {
        /// <summary>
        /// Amazon SQS limits a message delay to 900 seconds (15 minutes), so the maximum redelivery
        /// delay is never reported above that.
        /// </summary>
        private const int MAX_SQS_MESSAGE_DELAY_SECONDS = 900;

        private const string QUEUE_NAME_PROPERTY = "queueName";
        private const string CONCURRENT_MESSAGE_LIMIT_PROPERTY = "concurrentMessageLimit";
        private const string RETRY_COUNT_PROPERTY = "retryCount";
        private const string RETRY_DELAY_SECONDS_PROPERTY = "retryDelaySeconds";
        private const string REDELIVERY_COUNT_PROPERTY = "redeliveryCount";
        private const string BASE_REDELIVERY_SECONDS_PROPERTY = "baseRedeliverySeconds";
        private const string MAX_REDELIVERY_SECONDS_PROPERTY = "maxRedeliverySeconds";

        /// <summary>
        /// IsKey makes the queue name this element's identity within a keyed configuration
        /// collection.
        /// </summary>
        [ConfigurationProperty(QUEUE_NAME_PROPERTY, IsRequired = true, IsKey = true)]
        public string QueueName => (string)this[QUEUE_NAME_PROPERTY];

        [ConfigurationProperty(CONCURRENT_MESSAGE_LIMIT_PROPERTY, IsRequired = true)]
        public int ConcurrentMessageLimit => (int)this[CONCURRENT_MESSAGE_LIMIT_PROPERTY];

        [ConfigurationProperty(RETRY_COUNT_PROPERTY, IsRequired = true)]
        public int RetryCount => (int)this[RETRY_COUNT_PROPERTY];

        [ConfigurationProperty(RETRY_DELAY_SECONDS_PROPERTY, IsRequired = true)]
        public int RetryDelaySeconds => (int)this[RETRY_DELAY_SECONDS_PROPERTY];

        [ConfigurationProperty(REDELIVERY_COUNT_PROPERTY, IsRequired = true)]
        public int RedeliveryCount => (int)this[REDELIVERY_COUNT_PROPERTY];

        [ConfigurationProperty(BASE_REDELIVERY_SECONDS_PROPERTY, IsRequired = true)]
        public int BaseRedeliverySeconds => Math.Max((int)this[BASE_REDELIVERY_SECONDS_PROPERTY], 0);

        [ConfigurationProperty(MAX_REDELIVERY_SECONDS_PROPERTY, IsRequired = true)]
        public int MaxRedeliverySeconds => Math.Min(Math.Max((int)this[MAX_REDELIVERY_SECONDS_PROPERTY], 0), MAX_SQS_MESSAGE_DELAY_SECONDS);
    }
}
