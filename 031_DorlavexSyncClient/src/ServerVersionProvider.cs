/*
 * Asks the sync API for the server version and the client download URI through a lite client. Any
 * failure is turned into a fixed error text instead of an exception.
 */
using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.SyncApi;
using Shared.EventBus;

namespace Dorlavex.Sync.Client
{
    public class ServerVersionProvider : IServerVersionProvider
    {
        public ServerVersionProvider(ISyncClientInfo clientInfo, ISyncApiClientFactory syncApiClientFactory, IDataSource dataSource, IEventBus eventBus)
        {
            _clientInfo = clientInfo ?? throw new ArgumentNullException("clientInfo");
            _syncApiClientFactory = syncApiClientFactory ?? throw new ArgumentNullException("syncApiClientFactory");
            _dataSource = dataSource ?? throw new ArgumentNullException("dataSource");
            _eventBus = eventBus ?? throw new ArgumentNullException("eventBus");
        }

        public async Task<Result<Uri>> GetSyncClientDownloadUri()
        {
            try
            {
                // A new lite client is created on each call, nothing is cached between calls.
                var syncApiClient = _syncApiClientFactory.CreateLiteClient(_dataSource, _clientInfo, _eventBus);
                if (syncApiClient != null)
                {
                    return await syncApiClient.GetSyncClientDownloadUrl();
                }
                // A null client from the factory is treated the same as a connection failure.
                return Result.Failure<Uri>(GENERIC_ERROR_MESSAGE);
            }
            catch
            {
                // Every exception, including ones from the awaited request, becomes a failed
                // Result carrying the generic message.
                return Result.Failure<Uri>(GENERIC_ERROR_MESSAGE);
            }
        }

        public async Task<string> GetServerVersionString()
        {
            try
            {
                var syncApiClient = _syncApiClientFactory.CreateLiteClient(_dataSource, _clientInfo, _eventBus);
                if (syncApiClient != null)
                {
                    // A null client or any exception falls through to the generic message below.
                    return await syncApiClient.GetDorlavexVersionAsync();
                }
            }
            catch (Exception)
            {
            }
            // Callers receive the error text in place of a version, so the returned string cannot
            // alone tell success from failure.
            return GENERIC_ERROR_MESSAGE;
        }

        private readonly ISyncClientInfo _clientInfo;
        private readonly ISyncApiClientFactory _syncApiClientFactory;
        private readonly IDataSource _dataSource;
        private readonly IEventBus _eventBus;
        /// <summary>
        /// The leading colon makes the text read as a suffix when it is appended after a label.
        /// </summary>
        private const string GENERIC_ERROR_MESSAGE = ": Failed to Connect to Server";
    }
}
