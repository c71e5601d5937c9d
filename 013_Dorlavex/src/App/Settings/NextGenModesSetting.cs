/*
 * Resolves the Feature_NextGenModes flag in order: a per-user override, then the global master
 * value, then the cloud value.
 */
using Dorlavex.Cloud.Settings.Read;
using System;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;

namespace Dorlavex.App.Settings
{
    public class NextGenModesSetting : UserMasterCloudCascadeSetting<bool>
    {
        public NextGenModesSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud) : base(cloudSettingsRepository, "Feature_NextGenModes", masterSettingsRepository, "Feature_NextGenModes", isCloud)
        {
        }

        public NextGenModesSetting(AppContext appContext) : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud)
        {
        }

        public override bool TypedValue
        {
            get
            {
                // Any non-empty value other than false is on: "False " gives false, while "no",
                // "0" and a whitespace-only value give true; null or empty gives false.
                return Value != null && Value.Length> 0 && Value.Trim().ToLower()!= "false";
            }
        }
    }
}
