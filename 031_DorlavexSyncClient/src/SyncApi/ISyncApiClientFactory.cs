/*
 * Declares the factory for sync API clients: a full client from a service URL, credentials and
 * logger, or a lite one from an IDataSource.
 */
using System;
using System.Threading;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.SyncApi
{
    public interface ISyncApiClientFactory
    {
        ISyncApiClient CreateClient(Uri url, string username, string password, ISyncClientInfo syncClientInfo, ILogger logger, IEventBus eventBus, CancellationToken cancellationToken = default);

        ISyncApiClient CreateLiteClient(IDataSource dataSource, ISyncClientInfo syncClientInfo, IEventBus eventBus, CancellationToken cancellationToken = default);
    }
}
