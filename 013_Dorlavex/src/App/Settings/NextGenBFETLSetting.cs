/*
 * Reads the boolean NextGen_BF_ETL flag, stored under the same key in master and cloud settings,
 * with the master value overriding the cloud value.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Settings;
using System;
using Dorlavex.Master.Models;

namespace Dorlavex.App.Settings
{
    public class NextGenBFETLSetting : MasterOverridableDorlavexCloudSetting<bool>, INextGenBFETLSetting
    {
        public NextGenBFETLSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud) : base(cloudSettingsRepository, "NextGen_BF_ETL", masterSettingsRepository, "NextGen_BF_ETL", isCloud)
        {
        }

        /// <summary>
        /// A missing cloud context gives a null cloud provider through ?., which is read only when
        /// IsOnCloud is true.
        /// </summary>
        public NextGenBFETLSetting(AppContext appContext) : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud)
        {
        }
        public override bool TypedValue => ValueAsBool();
    }
}
