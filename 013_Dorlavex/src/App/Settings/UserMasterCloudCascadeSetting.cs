/*
 * Resolves a setting through three layers, in a non-generic and a typed form: the current user's
 * master value, then the global master value, then the cloud value. Both forms store the
 * repositories, names and cloud flag, and delegate to one static GenerateValue. Unlike
 * MasterOverridableDorlavexCloudSetting, the cloud repository is passed directly rather than as a
 * Lazy.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;

namespace Dorlavex.App.Settings
{
    public abstract class UserMasterCloudCascadeSetting : AbstractDorlavexSetting
    {
        private string CloudSettingName { get; }
        private ICloudGlobalSettingValueProvider CloudSettingsRepository { get; }
        /// <summary>
        /// A plain bool fixed at construction, so the cloud layer is either always or never
        /// consulted for this instance.
        /// </summary>
        private bool IsCloud { get; }
        private string MasterSettingName { get; }
        private ISettingValueRepository MasterSettingRepository { get; }

        public UserMasterCloudCascadeSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, string cloudSettingName, ISettingValueRepository masterSettingsRepository, string masterSettingName, bool isCloud)
        {
            CloudSettingsRepository = cloudSettingsRepository;
            CloudSettingName = cloudSettingName;
            MasterSettingRepository = masterSettingsRepository;
            MasterSettingName = masterSettingName;
            IsCloud = isCloud;
        }
        /// <summary>
        /// Each layer ends the search on any non-null value, empty strings included. For example,
        /// user null, global "false" and cloud "true" give "false".
        /// </summary>
        internal static string GenerateValue(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingRepository, string cloudSettingName, string masterSettingName, bool isCloud)
        {
            //first the users own settings override
            var userSetting = masterSettingRepository.GetCurrentUserSettingValueOrDefault(masterSettingName);
            if (userSetting != null) return userSetting;

            //then the global database settings override
            var masterSetting = masterSettingRepository.GetGlobalSettingValueOrDefault(masterSettingName);
            if (masterSetting != null) return masterSetting;

            //only then will the cloud settings be used.
            if (!isCloud) return null;
            return cloudSettingsRepository.GetSettingValueOrDefault(cloudSettingName);
        }
        protected override string GenerateValue()
        {
            return GenerateValue(CloudSettingsRepository, MasterSettingRepository, CloudSettingName, MasterSettingName, IsCloud);
        }
    }
    public abstract class UserMasterCloudCascadeSetting<SettingValueType> : AbstractDorlavexSetting<SettingValueType>
    {
        private string CloudSettingName { get; }
        private ICloudGlobalSettingValueProvider CloudSettingsRepository { get; }
        private bool IsCloud { get; }
        private string MasterSettingName { get; }
        private ISettingValueRepository MasterSettingRepository { get; }

        public UserMasterCloudCascadeSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, string cloudSettingName, ISettingValueRepository masterSettingsRepository, string masterSettingName, bool isCloud)
        {
            CloudSettingsRepository = cloudSettingsRepository;
            CloudSettingName = cloudSettingName;
            MasterSettingRepository = masterSettingsRepository;
            MasterSettingName = masterSettingName;
            IsCloud = isCloud;
        }

        /// <summary>
        /// Calls the non-generic helper, so typed subclasses such as NextGenModesSetting follow the
        /// same three-layer order.
        /// </summary>
        protected override string GenerateValue()
        {
            return UserMasterCloudCascadeSetting.GenerateValue(CloudSettingsRepository, MasterSettingRepository, CloudSettingName, MasterSettingName, IsCloud);
        }
    }
}
