/*
 * Holds the build API lambda name under the key NextGenBuildApiLambdaName in both master and cloud
 * settings, scoped to one database ID.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;
namespace Dorlavex.App.Settings
{
    public class NextGenBuildLambdaNameSetting : DatabaseMasterCloudCascadeSetting, INextGenBuildLambdaNameSetting
    {
        public NextGenBuildLambdaNameSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud, int databaseID) : base(cloudSettingsRepository, "NextGenBuildApiLambdaName", masterSettingsRepository,"NextGenBuildApiLambdaName", isCloud, databaseID)
        {
        }

        /// <summary>
        /// Takes cloud settings, master base settings and the cloud flag from the app context.
        /// </summary>
        public NextGenBuildLambdaNameSetting(AppContext appContext, int databaseID) : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud, databaseID)
        {
        }
    }
}
