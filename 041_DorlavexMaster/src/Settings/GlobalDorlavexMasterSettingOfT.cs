/*
 * Adds a typed value to the non-generic global setting: each subclass supplies TypedValue, while
 * the repository and name go to the base constructor.
 */
using System.Collections.Concurrent;
using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Master.Settings
{
    public abstract class GlobalDorlavexMasterSetting<SettingValueType> : GlobalDorlavexMasterSetting, IDorlavexSetting<SettingValueType>
    {
        public abstract SettingValueType TypedValue { get; }

        protected GlobalDorlavexMasterSetting(ISettingValueRepository settingRepository, string name) : base(settingRepository, name)
        {
        }
    }
}
