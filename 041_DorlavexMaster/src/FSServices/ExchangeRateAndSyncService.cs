/*
 * Reloads exchange rates when the sync source that feeds them finishes a sync. An end-of-sync
 * event is matched against the global ExchangeRatesSyncConfig setting. On a match, every row of
 * the configured sync item's table is read through the cached sync connection. Those rows go to
 * the exchange rate service with the base currency, mappings and conversion options.
 * SetExchangeRates can also be called directly with a config.
 */
using System.Data;
using System.Linq;
using Dorlavex.FS;
using Dorlavex.FS.Models;
using Dorlavex.Master.Contexts;
using Dorlavex.Sync.Server.ItemData;
using Shared.EventBus.EventInterfaces;
using Shared.Sql.Connection;

namespace Dorlavex.Master.FSServices;

public class ExchangeRateAndSyncService : IExchangeRateAndSyncService
{
    private ISettingContext Settings { get; }
    private IExchangeRateService ExchangeRateService { get; }
    private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
    private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

    public ExchangeRateAndSyncService(
        IExchangeRateService exchangeRateService,
        ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
        ISyncSqlConnectionCache syncSqlConnectionCache,
        ISettingContext settings
    )
    {
        ExchangeRateService = exchangeRateService;
        SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
        SyncSqlConnectionCache = syncSqlConnectionCache;
        Settings = settings;
    }

    /// <summary>
    /// Resolves the database object behind the sync item, failing if none is found, and selects
    /// every row of its query target. The table name is inserted into the SQL text as it stands.
    /// </summary>
    private DataTable GetAllRowsInSyncItem(int id)
    {
        var dataSource = SyncItemDatabaseObjectRepository.GetForItem(id).GetValueOrThrow();
        var connection = SyncSqlConnectionCache.WrappedSqlConnection;
        var tableName = dataSource.QueryTarget;
        return connection.DataTable($"SELECT * FROM {tableName}");
    }
        
    public void SetExchangeRates(ExchangeRateSyncSourceConfig exchangeRateSyncSourceConfig)
    {
        // The first element of the config is discarded; the common source data supplies the sync
        // item id whose table holds the rates.
        var (_, commonSourceData, baseCurrency, mappings, willConvertFromAmount, unmappedCurrencyDeterminationArbitraryId) = exchangeRateSyncSourceConfig;

        var exchangeRatesDataTable = GetAllRowsInSyncItem(commonSourceData.ID);
        
        ExchangeRateService.SetExchangeRates(exchangeRatesDataTable, baseCurrency, mappings, willConvertFromAmount, unmappedCurrencyDeterminationArbitraryId);
    }

    public void HandleSyncItemUpdateEvent(ISyncSourceSyncEndedEvent onUpdateEvent)
    {
        // Only the first returned global setting is used, and with no setting the event is
        // ignored.
        var setting = Settings.GetGlobal(new[] { "ExchangeRatesSyncConfig" }).FirstOrDefault();
        if (setting == null)
            return;

        var config = ExchangeRateSyncSourceConfig.FromSetting(setting.Value);
        // Events from any source other than the configured exchange rate source are ignored.
        var eventCameFromExchangeRateItem = config.Source.Name == onUpdateEvent.SourceName;
        if (eventCameFromExchangeRateItem)
        {
            SetExchangeRates(config);
        }
    }
}
