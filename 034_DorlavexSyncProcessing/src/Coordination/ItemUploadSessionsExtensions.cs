/*
 * Three overloads answer one question: has every item processing task of a set of item upload
 * sessions reached the status "Complete"? The DbSet overload filters by upload session ID, and the
 * enumerable overload wraps in-memory data with AsQueryable. Both then delegate to the IQueryable
 * overload.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;
using Shared.Extensions;

namespace Dorlavex.Sync.Processing.Coordination
{
    internal static class ItemUploadSessionsExtensions
    {
        public static bool HasAllItemProcessingTasksCompleted(
            this IDbSet<EFItemUploadSession> itemUploadSessionsDbSet, long uploadSessionID)
        {
            return itemUploadSessionsDbSet
                .Where(itemSession => itemSession.UploadSessionID == uploadSessionID)
                .HasAllItemProcessingTasksCompleted();
        }

        public static bool HasAllItemProcessingTasksCompleted(
            this IEnumerable<EFItemUploadSession> itemUploadSessions)
        {
            return itemUploadSessions
                .AsQueryable()
                .HasAllItemProcessingTasksCompleted();
        }

        public static bool HasAllItemProcessingTasksCompleted(
            this IQueryable<EFItemUploadSession> itemUploadSessions)
        {
            // Item sessions without a task are dropped first, so an empty set or a set with no
            // tasks yields true. The comparison uses the literal "Complete", so a task in any
            // other end state counts as not completed.
            return !itemUploadSessions
                .Select(itemSession => itemSession.ItemProcessingTask).WhereNotNull()
                .Any(task => task.Status != "Complete");
        }
    }
}
