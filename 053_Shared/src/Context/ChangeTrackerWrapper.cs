/*
 * Adapts Entity Framework's DbChangeTracker to IChangeTrackerWrapper, so callers can ask whether
 * tracked entities have pending changes.
 */
using System.Data.Entity.Infrastructure;

namespace Shared.Context
{
    public class ChangeTrackerWrapper : EF.Context.IChangeTrackerWrapper
    {
        public ChangeTrackerWrapper(DbChangeTracker changeTracker)
        {
            ChangeTracker = changeTracker;
        }

        private DbChangeTracker ChangeTracker { get; }

        public bool HasChanges()
        {
            return ChangeTracker.HasChanges();
        }
    }
}
