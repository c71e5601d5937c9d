/*
 * Decides whether a database should be suspended for inactivity. Databases with no version,
 * rebates sources and statements-only requests are exempt. Otherwise both of these must be at
 * least the configured number of days before Clock.UtcNow: the latest version's ModifiedOn, and
 * LastAccessed. A database never accessed counts as inactive on the access side.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Shared.Extensions;
using Shared.Time;

namespace Dorlavex.Master.Contexts.Database
{
    public class DatabaseSuspensionHelper : IDatabaseSuspensionHelper
    {
        public DatabaseSuspensionHelper(ISystemSettingRepository systemSettingsRepository, IClock clock)
        {
            SystemSettingsRepository = systemSettingsRepository;
            Clock = clock;
        }

        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IClock Clock { get; }

        public bool DatabaseShouldBeSuspended(EFDatabase database, DatabaseBuildRequestType requestType, bool isRebatesSource)
        {
            // Without a VersionID there is no latest version to date, so the exemption check comes
            // before IsDatabaseLatestVersionOld dereferences LatestVersion.
            if (!database.VersionID.HasValue || isRebatesSource || requestType == DatabaseBuildRequestType.StatementsOnly)
            {
                return false;
            }

            if (IsDatabaseLatestVersionOld(database) && IsDatabaseLastAccessedOld(database))
            {
                return true;
            }

            return false;
        }

        private bool IsDatabaseLatestVersionOld(EFDatabase database)
        {
            var latestVersion = database.LatestVersion;

            var daysSinceLastVersionCreation = Clock.UtcNow.Subtract(latestVersion.ModifiedOn).TotalDays;
            // TotalDays is fractional. With a threshold of 30, a version modified 29.5 days ago is
            // not old, and one modified exactly 30 days ago is.
            return daysSinceLastVersionCreation >= SystemSettingsRepository.DaysOfInactivityUntilDatabaseSuspension;
        }

        private bool IsDatabaseLastAccessedOld(EFDatabase database)
        {
            if (!database.LastAccessed.HasValue)
            {
                // A null LastAccessed means the database was never queried, so only the version
                // age decides.
                return true;
            }

            var lastAccessed = database.LastAccessed.Value;

            var daysSinceLastQuery = Clock.UtcNow.Subtract(lastAccessed).TotalDays;
            return daysSinceLastQuery >= SystemSettingsRepository.DaysOfInactivityUntilDatabaseSuspension;
        }
    }
}
