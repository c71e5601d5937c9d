/*
 * Resolves two sync-related feature flags from settings in IBaseSettingContext. One uses the
 * current-user lookup; the other combines the global processing strategy with a global boolean.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;
using Dorlavex.Sync.Processing.Settings;

namespace Dorlavex.Master.Repositories
{
    public class SyncFeatureFlagRepository : ISyncFeatureFlagRepository
    {
        public SyncFeatureFlagRepository(IBaseSettingContext baseSettingContext)
        {
            BaseSettingContext = baseSettingContext;
        }

        private IBaseSettingContext BaseSettingContext { get; }

        public bool Feature_IncrementalByKeyIndexing => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            "Feature_IncrementalByKeyIndexing",
            false);

        public bool Feature_PartFileVersioning
        {
            get
            {
                // Versioning is on for any strategy value other than the text of
                // SyncProcessingStrategy.Comparative, including an unset value; the comparison is
                // an exact, case-sensitive string match. Only under the Comparative strategy does
                // the Feature_PartFileVersioning boolean decide, and it defaults to false.
                // Example: strategy "Comparative" with the flag unset gives false.
                var partFileVersioningOn = BaseSettingContext.GetGlobalSettingValueOrDefault("ETL_Sync_Processing_Strategy")
                                           != SyncProcessingStrategy.Comparative.ToString();
                var revisionValue = BaseSettingContext.FindGlobalValue_Bool(
                    "Feature_PartFileVersioning",
                    false);

                return partFileVersioningOn || revisionValue;
            }
        }
    }
}
