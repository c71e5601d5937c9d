/*
 * Extends ItemDto with optional sync statistics. FromContextModel copies the DTO first, then fills
 * only the statistics the request asks for. Each statistic is omitted from JSON while it is null.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Controllers.API;
using Shared.Extensions;

namespace Dorlavex.Models.API
{
    public class ApiItem : ItemDto
    {
        public int? ColumnCount { get; set; }

        public int? RowCount { get; set; }

        public System.DateTime? LastSuccessfulSync { get; set; }

        public double? LastSuccessfulSyncDuration { get; set; }

        public string LastSyncMessage { get; set; }

        public bool ShouldSerializeColumnCount() => ColumnCount.HasValue;
        public bool ShouldSerializeLastSuccessfulSync() => LastSuccessfulSync.HasValue;
        public bool ShouldSerializeLastSuccessfulSyncDuration() => LastSuccessfulSyncDuration.HasValue;
        public bool ShouldSerializeLastSyncMessage() => LastSyncMessage != null;
        public bool ShouldSerializeRowCount() => RowCount.HasValue;

        /// <summary>
        /// With no request, nothing is looked up and SQL stays as copied. With a request, SQL is
        /// kept only when IncludeSql is set.
        /// </summary>
        internal static ApiItem FromContextModel(AppContext appContext, ItemDto item, ItemsController.ApiItemRequest itemRequest = null)
        {
            var apiItem = new ApiItem();
            apiItem.CopyProperties(item);

            if (itemRequest != null)
            {
                // One lookup of the latest finished sync log serves every flag. It runs even when
                // no Include flag is set.
                var latestSyncLogCounters = appContext.Master.Items.GetLastestFinishedLogCountersForItemId(item.ID);
                if (itemRequest.IncludeColumnCount)
                    apiItem.ColumnCount = latestSyncLogCounters.ColumnCount;
                if (itemRequest.IncludeLastSuccessfulSync)
                    apiItem.LastSuccessfulSync = latestSyncLogCounters.EndDate;
                if (itemRequest.IncludeLastSuccessfulSyncDuration)
                    apiItem.LastSuccessfulSyncDuration = latestSyncLogCounters.DurationMs;
                if (itemRequest.IncludeRowCount)
                    apiItem.RowCount =latestSyncLogCounters.RowCount;
                if (!itemRequest.IncludeSql)
                    apiItem.SQL = null;
            }

            return apiItem;
        }
    }
}
