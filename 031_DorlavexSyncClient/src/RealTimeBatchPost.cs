/*
 * Splits mapped rows into micro-batches of at most MaxRecordsPerMicroBatch records and posts them
 * in order to the real-time API for one item. Before posting, it compares the extracted total with
 * the count recorded at the latest timestamp. An equal total means nothing is new, a smaller total
 * only logs a warning, and only a larger total posts anything. AnyBatchesSent becomes true after
 * the first post returns, and RealTimeItemSyncer uses it to choose its closing message.
 */
using Dorlavex.Sync.Client.DataItems.DBExtraction;
using Dorlavex.Sync.Client.SyncApi;

using Shared.Logging.Logger;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    internal class RealTimeBatchPost
    {
        internal RealTimeBatchPost(IRealTimeSyncApiClient syncApiClient, ILogger logger, MappedRows mappedRows, int itemID, int maxRecordsPerMicroBatch, int recordCountAtMaxTimeStamp = 0)
        {
            APIClient = syncApiClient;
            MaxRecordsPerMicroBatch = maxRecordsPerMicroBatch;
            ItemID = itemID;
            MappedRows = mappedRows;
            Logger = logger;
            RecordCountAtMaxTimeStamp = recordCountAtMaxTimeStamp;
        }

        public bool AnyBatchesSent { get; private set; }

        private IRealTimeSyncApiClient APIClient { get; }

        private int ItemID { get; }

        private ILogger Logger { get; }

        private MappedRows MappedRows { get; }

        private int MaxRecordsPerMicroBatch { get; }

        private int RecordCountAtMaxTimeStamp { get; set; }

        public async Task PostAllMicroBatches()
        {
            List<ItemData> allBatches = GenerateBatchItems();

            int batchCount = allBatches.Count();
            if (batchCount == 0)
            {
                Logger.Debug("Batch count is 0.");
                return;
            }

            // Every batch except the last is full, so the total is the batch size times (count -
            // 1) plus the size of the last batch. For example, a size of 500 with 3 batches and
            // 120 records in the last gives 1120.
            int totalRecordsExtracted = (MaxRecordsPerMicroBatch * (batchCount - 1)) + allBatches.Last().Records.Count();

            if (totalRecordsExtracted == RecordCountAtMaxTimeStamp)
            {
                Logger.Debug("Total number of records extracted is the same as RecordCountAtMaxTimeStamp.");
                return;
            }
            else if (totalRecordsExtracted < RecordCountAtMaxTimeStamp)
            {
                Logger.Warn($"Detected {totalRecordsExtracted} real time records. {RecordCountAtMaxTimeStamp} records at the latest time stamp " +
                    "were detected last run.");
                return;
            }
            else
            {
                // Each post is awaited before the next one starts. A failure stops the remaining
                // batches and propagates, and AnyBatchesSent reflects the posts that completed.
                for (int i = 0; i < batchCount; i++)
                {
                    ItemData batch = allBatches[i];

                    Logger.Info($"About to Post Batch {i + 1} with {batch.Records.Count} records.");

                    await APIClient.PostRealTimeUpdate(ItemID, batch);

                    Logger.Info($"Batch {i + 1} posted.");

                    AnyBatchesSent = true;
                }
            }
        }

        /// <summary>
        /// Reads every row into memory before anything is posted. A new batch is started only when
        /// another row arrives, so 1000 rows with a size of 500 give two batches and no empty third
        /// one.
        /// </summary>
        private List<ItemData> GenerateBatchItems()
        {
            List<ItemData> allBatches = new List<ItemData>();
            ItemData currentBatch = null;

            int currentRowCount = 0;
            foreach (var row in MappedRows)
            {
                if (currentBatch == null)
                {
                    currentBatch = new ItemData();
                    allBatches.Add(currentBatch);
                }

                currentBatch.Records.Add(row);
                currentRowCount++;

                if (currentRowCount == MaxRecordsPerMicroBatch)
                {
                    currentRowCount = 0;

                    currentBatch = null;
                }
            }

            return allBatches;
        }
    }
}
