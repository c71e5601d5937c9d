using Dorlavex.Sync.Entities;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// Builds per-item summaries of one upload session as a query, so the caller can still page
    /// or order before it runs against the database.
    /// </summary>
    public class ItemSessionSummaryProvider : IItemSessionSummaryProvider
    {
        public ItemSessionSummaryProvider(IDbSet<EFItemUploadSession> itemUploadSessions, IDbSet<EFItem> items)
        {
            ItemUploadSessions = itemUploadSessions;
            Items = items;
        }

        private IDbSet<EFItemUploadSession> ItemUploadSessions { get; }
        private IDbSet<EFItem> Items { get; }

        /// <summary>
        /// Item upload sessions whose item was deleted stay in the results, with ItemExists false.
        /// </summary>
        public IQueryable<ItemSessionSummary> GetSummaries(long uploadSessionID)
        {
            return from session in ItemUploadSessions
                   where session.UploadSessionID == uploadSessionID
                   join item in Items on session.ItemID equals item.ID into sessionItems
                   from item in sessionItems.DefaultIfEmpty()
                   let task = session.ItemProcessingTask
                   orderby session.StartTime
                   select new ItemSessionSummary
                   {
                       ItemID = session.ItemID,
                       ItemExists = item != null,
                       ItemName = item == null ? null : item.Name,
                       SessionStatus = session.Status,
                       StartTime = session.StartTime,
                       PartsVersion = session.PartsVersion,
                       ProcessingStatus = task == null ? null : task.Status,
                       ProcessingStartTime = task == null ? null : task.ProcessingStartTime,
                       RequeueCount = task == null ? 0 : task.RequeueCount,
                       LastRequeueTime = task == null ? null : task.LastRequeueTime,
                       LastRequeueReason = task == null ? null : task.LastRequeueReason,
                       EndTime = task == null ? session.EndTime : task.CompleteTime
                   };
        }
    }
}
