/*
 * Records usage for a database by passing the call to IDatabaseContext.UpdateUsage. Entity
 * validation failures are logged instead of being thrown back to the caller.
 */
using System.Data.Entity.Validation;
using NLog;
using Dorlavex.Master.Contexts.Interfaces;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts
{
    public class DatabaseUsageProvider : IDatabaseUsageProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DatabaseUsageProvider(IDatabaseContext databaseContext, IDateTimeProvider dateTimeProvider)
        {
            DatabaseContext = databaseContext;
            DateTimeProvider = dateTimeProvider;
        }

        public IDatabaseContext DatabaseContext { get; set; }
        public IDateTimeProvider DateTimeProvider { get; set; }

        public void UpdateDatabaseUsage(int databaseId)
        {
            // Only DbEntityValidationException is caught and logged through NLog. Any other
            // exception from UpdateUsage reaches the caller.
            try
            {
                DatabaseContext.UpdateUsage(databaseId);
            }
            catch (DbEntityValidationException ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
