/*
 * Resolves the configured source and item processing queue URIs, either into MassTransit send
 * endpoints for direct sending or as bare URIs for a caller that addresses the queue itself.
 */
using MassTransit;
using Dorlavex.Sync.Processing.Configuration;
using System;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Processing.Endpoints
{
	public class ProcessingEndpointProvider : IProcessingEndpointProvider
	{
		private IQueueConfiguration QueueConfiguration { get; }
		private ISendEndpointProvider SendEndpointProvider { get; }

		public ProcessingEndpointProvider(IQueueConfiguration queueConfiguration, ISendEndpointProvider sendEndpointProvider)
		{
			QueueConfiguration = queueConfiguration;
			SendEndpointProvider = sendEndpointProvider;
		}

		public async Task<ISendEndpoint> GetSourceProcessingEndpointAsync()
		{
			var inputQueueUri = QueueConfiguration.SourceProcessingQueueUri;
			return await SendEndpointProvider.GetSendEndpoint(inputQueueUri);
		}

		public async Task<ISendEndpoint> GetItemProcessingEndpointAsync()
		{
			var inputQueueUri = QueueConfiguration.ItemProcessingQueueUri;
			return await SendEndpointProvider.GetSendEndpoint(inputQueueUri);
		}

		/// <summary>
		/// The URI-only forms let a caller schedule a delayed send without resolving an endpoint
		/// first, as QueueFacade does.
		/// </summary>
		public Uri GetSourceProcessingEndpointUri() => QueueConfiguration.SourceProcessingQueueUri;

		public Uri GetItemProcessingEndpointUri() => QueueConfiguration.ItemProcessingQueueUri;
	}
}
