/*
 * Stores SQL previews built by an ISyncViewPreviewCreator in a shared cache region, keyed by the
 * view name, and reads them back by that name.
 */
using Dorlavex.Cache;
using Dorlavex.Master.Handlers.SqlPreview;

namespace Dorlavex.Master.Caches
{
    public class SyncViewPreviewCache : ISyncViewPreviewCache
    {
        private const int QUERY_TIMEOUT = 30;

        /// <summary>
        /// MinRetainedInRegion = 1 is passed to the cache core together with the region name on
        /// every store and retrieve.
        /// </summary>
        private StoragePolicy StoragePolicy = new StoragePolicy
        {
            RegionName = "SyncViewPreviewCache",
            MinRetainedInRegion = 1
        };

        public SyncViewPreviewCache(Shared.Cache.ICacheCore cache, ISyncViewPreviewCreator syncViewPreviewCreator)
        {
            Cache = cache;
            SyncViewPreviewCreator = syncViewPreviewCreator;
        }

        private Shared.Cache.ICacheCore Cache { get; }
        private ISyncViewPreviewCreator SyncViewPreviewCreator { get; }

        public SqlPreviewView RetrievePreview(string previewID)
        {
            // previewID must be the ViewName under which StorePreview stored the view.
            return Cache.Retrieve<SqlPreviewView>(previewID, StoragePolicy, null);
        }

        public SqlPreviewView StorePreview(string schema, string sql, int? top = null)
        {
            // Every preview query uses the fixed QUERY_TIMEOUT. top is passed through unchanged,
            // including null.
            var sqlPreview = SyncViewPreviewCreator.CreateView(new SqlPreviewQuery
            {
                Schema = schema,
                Sql = sql,
                Timeout = QUERY_TIMEOUT,
                Top = top
            });

            Cache.Store(sqlPreview.ViewName, sqlPreview, StoragePolicy, null);

            return sqlPreview;
        }
    }
}
