using System;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Xunit;

namespace Dorlavex.Tests.MasterDatabases
{
    /// <summary>
    /// Whether a database may build now, as the after-sync build check asks it
    /// (DatabaseContext.GetAllReadyToBuildAfterSyncOfSource): a sleep window needs both bounds.
    /// </summary>
    public class BuildSleepTimeTests
    {
        [Fact]
        public void A_schedule_with_only_a_sleep_start_can_be_built()
        {
            var check = Activator.CreateInstance(typeof(DatabaseContext).Assembly.GetType("Dorlavex.Master.Contexts.DatabaseAction.IsDatabaseBuildOutsideOfSleepTime", true), true);
            var database = new EFDatabase { BuildScheduleJSON = "{\"Frequency\":\"OnSync\",\"SleepFrom\":\"22:00:00\"}" };

            var canBeBuilt = (bool)check.GetType().GetMethod("DatabaseCanBeBuilt").Invoke(check, new object[] { database });

            Assert.True(canBeBuilt);
        }
    }
}
