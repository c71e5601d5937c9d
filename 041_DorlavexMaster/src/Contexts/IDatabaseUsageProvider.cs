/*
 * Declares a usage update for a database id and exposes its database context and date-time
 * provider as settable properties.
 */
using Dorlavex.Master.Contexts.Interfaces;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts
{
    public interface IDatabaseUsageProvider
    {
        public IDatabaseContext DatabaseContext { get; set; }

        public IDateTimeProvider DateTimeProvider { get; set; }

        public void UpdateDatabaseUsage( int databaseId );
    }
}
