/*
 * Drives DatabaseShouldBeSuspended with a fixed clock and a 30-day inactivity setting, both
 * supplied through Fake stubs. Each database built here has a 400-day-old version 1 and a version
 * 2 whose age the test chooses. VersionID points at version 2 unless a test passes otherwise.
 */
using System;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Dorlavex.Tests.Web;
using Shared.Time;
using Xunit;

namespace Dorlavex.Tests.MasterDatabases
{
    /// <summary>
    /// When a build suspends a database: its latest version and its last access both at least the
    /// configured number of days old, and never for a statements-only build, a rebates source or an
    /// undesigned database.
    /// </summary>
    public class DatabaseSuspensionHelperTests
    {
        /// <summary>
        /// This one fixed instant feeds both the clock stub and the ages subtracted in Database, so
        /// day offsets compare exactly.
        /// </summary>
        private static readonly DateTimeOffset Now = new DateTimeOffset(2024, 6, 30, 12, 0, 0, TimeSpan.Zero);

        private static DatabaseSuspensionHelper Helper()
        {
            // The stubs are keyed by property accessor names. The settings stub answers 30 days of
            // inactivity and the clock stub answers the fixed Now.
            var settings = new Fake<ISystemSettingRepository>().On("get_DaysOfInactivityUntilDatabaseSuspension", _ => 30);
            var clock = new Fake<IClock>().On("get_UtcNow", _ => Now);
            return new DatabaseSuspensionHelper(settings.Object, clock.Object);
        }

        private static EFDatabase Database(double versionAgeDays, double? lastAccessAgeDays, int? versionId = 2)
        {
            var database = new EFDatabase { VersionID = versionId, LastAccessed = lastAccessAgeDays.HasValue ? Now.AddDays(-lastAccessAgeDays.Value) : (DateTimeOffset?)null };
            // Version 1 is 400 days old in every case, so only version 2's age changes between
            // rows.
            database.Versions.Add(new EFVersion { Number = 1, ModifiedOn = Now.UtcDateTime.AddDays(-400) });
            database.Versions.Add(new EFVersion { Number = 2, ModifiedOn = Now.UtcDateTime.AddDays(-versionAgeDays) });
            return database;
        }

        /// <summary>
        /// The rows trace the 30-day boundary. Ages of 30 and 30 suspend, so the threshold is
        /// inclusive. A database never accessed counts as old, and 29.9 days on either date keeps
        /// it unsuspended.
        /// </summary>
        [Theory]
        [InlineData(40, 40.0, true)]
        [InlineData(30, 30.0, true)]
        [InlineData(40, null, true)]
        [InlineData(40, 29.9, false)]
        [InlineData(29.9, 40.0, false)]
        public void SuspendsOnlyWhenTheLatestVersionAndTheLastAccessAreOld(double versionAgeDays, double? lastAccessAgeDays, bool expected)
        {
            var suspend = Helper().DatabaseShouldBeSuspended(Database(versionAgeDays, lastAccessAgeDays), DatabaseBuildRequestType.SCHEDULED_BY_TIME, false);

            Assert.Equal(expected, suspend);
        }

        [Fact]
        public void NeverSuspendsAStatementsOnlyBuildARebatesSourceOrAnUndesignedDatabase()
        {
            var helper = Helper();

            // Every database here is 100 days old on both dates, which would otherwise suspend.
            // Each call changes one input: the request type, the third argument set to true, or a
            // null VersionID.
            Assert.False(helper.DatabaseShouldBeSuspended(Database(100, 100), DatabaseBuildRequestType.StatementsOnly, false));
            Assert.False(helper.DatabaseShouldBeSuspended(Database(100, 100), DatabaseBuildRequestType.SCHEDULED_BY_TIME, true));
            Assert.False(helper.DatabaseShouldBeSuspended(Database(100, 100, versionId: null), DatabaseBuildRequestType.SCHEDULED_BY_TIME, false));
        }
    }
}
