/*
 * Handles a published budget. It resolves the database's name and design version, grants access to
 * the database, and has a per-database service apply the budget's period, filters, name and build
 * ID. Database usage is updated after that. Every collaborator is a delegate keyed by database ID
 * and checked for null in the constructor.
 */
using System;
using Dorlavex.Jobs.NextGenETL;
using Dorlavex.Master.Events;
using Shared.EventBus;

namespace Dorlavex.EventHandlers.BudgetPublished
{

    public class NextGenBudgetPublishedEventHandler : IEventHandler
    {
        public NextGenBudgetPublishedEventHandler(
            Func<int, INextGenPostClassicBuildJobService> serviceFactory,
            Func<int, string> getDatabaseName,
            Action<int> updateDatabaseUsage,
            Func<int, int> getDatabaseDesignVersion,
            Action<int> grantAccessToDatabase)
        {
            ServiceFactory = serviceFactory ?? throw new ArgumentNullException(nameof(serviceFactory));
            GetDatabaseName = getDatabaseName ?? throw new ArgumentNullException(nameof(getDatabaseName));
            UpdateDatabaseUsage = updateDatabaseUsage ?? throw new ArgumentNullException(nameof(updateDatabaseUsage));
            GetDatabaseDesignVersion = getDatabaseDesignVersion
                                       ?? throw new ArgumentNullException(nameof(getDatabaseDesignVersion));
            GrantAccessToDatabase = grantAccessToDatabase ?? throw new ArgumentNullException(nameof(grantAccessToDatabase));
        }

        private Func<int, int> GetDatabaseDesignVersion { get; }
        private Func<int, string> GetDatabaseName { get; }
        private Action<int> GrantAccessToDatabase { get; }
        private Func<int, INextGenPostClassicBuildJobService> ServiceFactory { get; }
        private Action<int> UpdateDatabaseUsage { get; }

        public void Handle(IEvent theEvent)
        {
            // Only BudgetPublishedEvent is supported. Any other event becomes null under the as
            // cast and fails at the first property access.
            Handle(theEvent as BudgetPublishedEvent);
        }

        private void Handle(BudgetPublishedEvent theEvent)
        {
            var databaseName = GetDatabaseName(theEvent.DatabaseId);
            var databaseDesignVersion = GetDatabaseDesignVersion(theEvent.DatabaseId);
            // Access is granted before the service runs Update.
            GrantAccessToDatabase(theEvent.DatabaseId);
            var service = ServiceFactory(theEvent.DatabaseId);
            service.Update(theEvent.DatabaseId, databaseName, databaseDesignVersion, theEvent.End,
                theEvent.Filters, theEvent.Start, theEvent.Name, theEvent.BuildId);
            // Comes last, so usage is not recorded if Update throws.
            UpdateDatabaseUsage(theEvent.DatabaseId);
        }
    }
}
