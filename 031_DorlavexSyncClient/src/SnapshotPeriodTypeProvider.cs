/*
 * Builds the list of snapshot period types once per instance: the built-in defaults, then the
 * custom types from the server that have a period covering the current time, ordered by days. The
 * API client is created lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.CrossRuntime;
using Shared.EventBus;

namespace Dorlavex.Sync.Client
{
    public class SnapshotPeriodTypeProvider : ISnapshotPeriodTypeProvider
    {
        public SnapshotPeriodTypeProvider(IDataSource dataSource, ISyncClientInfo clientInfo, ISyncApiClientFactory syncApiClientFactory, IEventBus eventBus)
        {
            // The factory runs only on first access, and its result, including null, is reused
            // afterwards.
            LazySyncApiClient = new Lazy<ISyncApiClient>(() =>
                syncApiClientFactory.CreateLiteClient(dataSource, clientInfo, eventBus)
            );
        }

        public async Task<List<SnapshotPeriodType>> GetSnapshotPeriodTypes()
        {
            // The first result is cached for the instance's lifetime. If the server call failed,
            // the defaults-only list stays cached and later calls do not retry.
            if (_snapshotPeriodTypes == null)
            {
                // One timestamp is taken so every custom period is judged against the same moment.
                var now = DateTime.Now;
                var customPeriodTypes = Enumerable.Empty<CustomPeriodType>().ToList();
                if (SyncApiClient != null)
                {
                    try
                    {
                        // Any error is swallowed, leaving the list of custom types empty.
                        customPeriodTypes = await SyncApiClient.GetCustomPeriodTypesAsync();
                    }
                    catch (Exception)
                    {
                    }
                }

                // A type qualifies if any of its periods covers now, but Days comes from its first
                // period, which need not be the one covering now. Custom types are sorted by Days
                // among themselves and always follow the defaults.
                _snapshotPeriodTypes = SnapshotPeriodType.DefaultList.Concat(
                    customPeriodTypes
                        .Where(cpt => cpt.CustomPeriods.Any(cp => cp.StartAt <= now && cp.EndAt >= now))
                        .Select(cpt => new SnapshotPeriodType
                                       {
                                           Name = cpt.Name,
                                           DisplayName = "Custom - " + cpt.Name,
                                           Days = cpt.CustomPeriods.First().Days,
                                       })
                        .OrderBy(spt => spt.Days)).ToList();
            }
            return _snapshotPeriodTypes;
        }

        private ISyncApiClient SyncApiClient
        {
            get { return LazySyncApiClient.Value; }
        }

        private List<SnapshotPeriodType> _snapshotPeriodTypes;
        private Lazy<ISyncApiClient> LazySyncApiClient { get; }
    }
}
