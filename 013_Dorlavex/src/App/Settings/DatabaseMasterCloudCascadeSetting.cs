/*
 * Resolves a setting by cascading through three sources. It checks the database-specific master
 * setting first, then the global master setting, then, on cloud instances only, the global cloud
 * setting. The non-generic and generic base classes keep the same fields and both delegate to the
 * static GenerateValue, so the lookup order lives in one place.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Settings;

namespace Dorlavex.App.Settings
{
    public abstract class DatabaseMasterCloudCascadeSetting : AbstractDorlavexSetting
    {
        protected DatabaseMasterCloudCascadeSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository,
            string cloudSettingName, ISettingValueRepository masterSettingsRepository, string masterSettingName, bool isCloud, int databaseID)
        {
            CloudSettingsRepository = cloudSettingsRepository;
            CloudSettingName = cloudSettingName;

            MasterSettingRepository = masterSettingsRepository;
            MasterSettingName = masterSettingName;

            IsCloud = isCloud;
            DatabaseID = databaseID;
        }

        private string CloudSettingName { get; }

        /// <summary>
        /// Supplies the raw value from the shared cascade, passing this setting's stored names and
        /// flags.
        /// </summary>
        protected override string GenerateValue()
        {
            return GenerateValue(
                CloudSettingsRepository,
                MasterSettingRepository,
                CloudSettingName,
                MasterSettingName,
                IsCloud,
                DatabaseID); 
        }

        /// <summary>
        /// The first non-null value wins. For example, if database 7 has no value but the master
        /// global setting is "true", the result is "true" and the cloud is never queried. On
        /// premise, when both master lookups are null, the result is null.
        /// </summary>
        internal static string GenerateValue(
            ICloudGlobalSettingValueProvider cloudSettingsRepository,
            ISettingValueRepository masterSettingRepository,
            string cloudSettingName,
            string masterSettingName,
            bool isCloud,
            int databaseID)
        {
            var database = masterSettingRepository.GetDatabaseSettingValueOrDefault(masterSettingName, databaseID);

            // Only null falls through. An empty string stored for the database is returned as is.
            if (database != null)
            {
                return database;
            }

            var master = masterSettingRepository.GetGlobalSettingValueOrDefault(masterSettingName);
            if (master != null) return master;

            // The cloud provider is touched only when isCloud is true, so it is never queried on
            // premise.
            return !isCloud ? null : cloudSettingsRepository.GetSettingValueOrDefault(cloudSettingName);
        }

        private ICloudGlobalSettingValueProvider CloudSettingsRepository { get; }
        private bool IsCloud { get; }

        public int DatabaseID { get; }

        private string MasterSettingName { get; }

        private ISettingValueRepository MasterSettingRepository { get; }
    }

    /// <summary>
    /// A typed variant for settings with a typed value. It stores the same inputs and reuses the
    /// non-generic class's static cascade.
    /// </summary>
    public abstract class DatabaseMasterCloudCascadeSetting<SettingValueType> : AbstractDorlavexSetting<SettingValueType>
    {
        protected DatabaseMasterCloudCascadeSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository,
            string cloudSettingName, ISettingValueRepository masterSettingsRepository, string masterSettingName, bool isCloud, int databaseID)
        {
            CloudSettingsRepository = cloudSettingsRepository;
            CloudSettingName = cloudSettingName;

            MasterSettingRepository = masterSettingsRepository;
            MasterSettingName = masterSettingName;

            IsCloud = isCloud;
            DatabaseID = databaseID;
        }

        private string CloudSettingName { get; }

        /// <summary>
        /// Calls the non-generic static method so both variants resolve values in the same order.
        /// </summary>
        protected override string GenerateValue()
        {
            return DatabaseMasterCloudCascadeSetting.GenerateValue(
                CloudSettingsRepository,
                MasterSettingRepository,
                CloudSettingName,
                MasterSettingName,
                IsCloud,
                DatabaseID);
        }

        private ICloudGlobalSettingValueProvider CloudSettingsRepository { get; }
        private bool IsCloud { get; }

        public int DatabaseID { get; }

        private string MasterSettingName { get; }

        private ISettingValueRepository MasterSettingRepository { get; }
    }
}
