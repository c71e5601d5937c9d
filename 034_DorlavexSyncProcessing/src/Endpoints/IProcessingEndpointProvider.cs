/*
 * Gives the send endpoint for the item and source processing queues asynchronously, and their
 * addresses as Uris.
 */
using MassTransit;
using System;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Processing.Endpoints
{
    public interface IProcessingEndpointProvider
    {
        Task<ISendEndpoint> GetItemProcessingEndpointAsync();
        Task<ISendEndpoint> GetSourceProcessingEndpointAsync();
        Uri GetSourceProcessingEndpointUri();
        Uri GetItemProcessingEndpointUri();
    }
}
