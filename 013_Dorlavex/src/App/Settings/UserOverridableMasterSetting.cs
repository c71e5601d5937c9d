/*
 * Resolves a master setting whose current-user value overrides the global value, with no cloud
 * layer. It comes in a non-generic and a typed form that share one static GenerateValue.
 */
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;

namespace Dorlavex.App.Settings
{
    public abstract class UserOverridableMasterSetting : AbstractDorlavexSetting
    {
        private string MasterSettingName { get; }
        private ISettingValueRepository MasterSettingRepository { get; }

        public UserOverridableMasterSetting(ISettingValueRepository masterSettingsRepository, string masterSettingName)
        {
            MasterSettingRepository = masterSettingsRepository;
            MasterSettingName = masterSettingName;
        }

        /// <summary>
        /// Returns the user value when it is non-null, even an empty string; otherwise it returns
        /// whatever the global lookup gives, which may itself be null.
        /// </summary>
        internal static string GenerateValue(ISettingValueRepository masterSettingRepository, string masterSettingName)
        {
            //first the users own settings override
            var userSetting = masterSettingRepository.GetCurrentUserSettingValueOrDefault(masterSettingName);
            if (userSetting != null) return userSetting;

            //then the global database settings override
            return masterSettingRepository.GetGlobalSettingValueOrDefault(masterSettingName);
        }

        protected override string GenerateValue()
        {
            return GenerateValue(MasterSettingRepository, MasterSettingName);
        }
    }
    public abstract class UserOverridableMasterSetting<SettingValueType> : AbstractDorlavexSetting<SettingValueType>
    {
        private string MasterSettingName { get; }
        private ISettingValueRepository MasterSettingRepository { get; }

        public UserOverridableMasterSetting(ISettingValueRepository masterSettingsRepository, string masterSettingName)
        {
            MasterSettingRepository = masterSettingsRepository;
            MasterSettingName = masterSettingName;
        }

        /// <summary>
        /// Delegates to the non-generic helper, so TransactionRowLimitSetting and other typed
        /// subclasses use the same user-then-global order.
        /// </summary>
        protected override string GenerateValue()
        {
            return UserOverridableMasterSetting.GenerateValue(MasterSettingRepository, MasterSettingName);
        }
    }
}
