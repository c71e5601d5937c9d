/*
 * Runs one real-time sync session for a query item. It patches the server's incremental column
 * definitions if they changed, refreshes the item's high-water-mark value and asks the server how
 * many rows sit at the maximum mark. It then opens the query, aligns columns, converts rows into
 * strings, then formatted and mapped rows, and hands them to RealTimeBatchPost. Each step is
 * awaited in that order. Any exception ends the session, sets Failed and is logged rather than
 * rethrown, so callers check Failed instead of catching.
 */
using Newtonsoft.Json;

using Dorlavex.Sync.Client.DataItems.DBExtraction;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.CrossRuntime.WebApi;

using Shared.Extensions;
using Shared.Logging.Logger;

using System;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public class RealTimeItemSyncer
    {
        public RealTimeItemSyncer(ItemDto serverItem, ODBCQueryDataItem dataItem, ILogger logger, IParametersProvider parametersProvider, IHwmValueProvider hwmValueProvider, int maxRecordsPerRequestLimit)
        {
            DataItem = dataItem;
            ServerItem = serverItem;
            Logger = logger;
            ParametersProvider = parametersProvider;
            HwmValueProvider = hwmValueProvider;
            MaxRecordsPerRequestLimit = maxRecordsPerRequestLimit;
        }

        public bool Failed { get; private set; }

        public IParametersProvider ParametersProvider { get; }

        private IHwmValueProvider HwmValueProvider { get; }

        private ODBCQueryDataItem DataItem { get; }

        private ILogger Logger { get; }

        private int MaxRecordsPerRequestLimit { get; set; }

        private ItemDto ServerItem { get; set; }

        public async Task StartAsync(ISyncApiClient syncApiClient)
        {
            // Computed before the try block so that the catch can name the item.
            string outputName = DataItem.GetOutputName(ParametersProvider);
            try
            {
                Logger.Info("Starting real time sync session for item '" + outputName + "'.");

                await UpdateServerItemAsync(syncApiClient);

                await HwmValueProvider.UpdateHwmValue(DataItem, ServerItem.ID, ParametersProvider);

                // The server's count becomes RecordCountAtMaxTimeStamp, so batches are posted only
                // if this run extracts more rows than that.
                var rowCountAtMaxTS = await syncApiClient.GetRowCountAtMaxHwm(ServerItem.ID, DataItem.HwmFilters);

                // The using block disposes the reader wrapper even when alignment or posting
                // throws.
                using (HandShakeRetryableQueryDataReaderWrapper dataReaderWrapper = new HandShakeRetryableQueryDataReaderWrapper(DataItem, ParametersProvider, Logger))
                {
                    new ColumnsAlignment(DataItem, dataReaderWrapper, ParametersProvider, Logger).CarryOut();

                    var formattedInstanceReader = new FormattedRows(new StringifiedRows(dataReaderWrapper.EnclosedDataReader), DataItem.Columns, false);

                    RealTimeBatchPost batchPostHandler = new RealTimeBatchPost(syncApiClient, Logger, new MappedRows(formattedInstanceReader, DataItem.Columns), ServerItem.ID, MaxRecordsPerRequestLimit, rowCountAtMaxTS);
                    await batchPostHandler.PostAllMicroBatches();

                    if (batchPostHandler.AnyBatchesSent)
                    {
                        Logger.Info("Finished real time sync session for item '" + DataItem.GetOutputName(ParametersProvider) + "'.");
                    }
                    else
                    {
                        Logger.Info("No new records to sync for item '" + outputName + "'.");
                    }
                }
            }
            catch (Exception ex)
            {
                Failed = true;
                Logger.Error("Real time sync failed for item '" + outputName + "'." + Environment.NewLine + ex.GetMessage(true, true));
            }
        }

        /// <summary>
        /// Sends a patch only when the incremental column names differ under SetEquals or the HWM
        /// column changed. The patch body carries only IncrementalDataColumnNamesJSON and
        /// HwmColumn.
        /// </summary>
        private async Task UpdateServerItemAsync(ISyncApiClient syncApiClient)
        {
            var newItemValue = DataItem.AsDorlavexSyncModelsItem(ParametersProvider);

            if (!newItemValue.IncrementalDataColumnNames.SetEquals(ServerItem.IncrementalDataColumnNames) ||
                newItemValue.HwmColumn != ServerItem.HwmColumn)
            {
                Logger.Info("Updating item '" + DataItem.GetOutputName(ParametersProvider) + "' Real Time column definitions on the server.");
                await syncApiClient.PatchItemAsync(ServerItem.ID, new
                {
                    newItemValue.IncrementalDataColumnNamesJSON,
                    newItemValue.HwmColumn,
                });
            }
        }
    }
}
