/*
 * Holds the designer build lambda name under the key NextGenDesignerBuildLambdaName in both master
 * and cloud settings, scoped to one database ID.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;
namespace Dorlavex.App.Settings
{
    public class NextGenDesignerBuildLambdaNameSetting : DatabaseMasterCloudCascadeSetting, INextGenDesignerBuildLambdaNameSetting
    {
        public NextGenDesignerBuildLambdaNameSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud, int databaseID) : base(cloudSettingsRepository,"NextGenDesignerBuildLambdaName", masterSettingsRepository,  "NextGenDesignerBuildLambdaName", isCloud, databaseID)
        {
        }

        /// <summary>
        /// Takes cloud settings, master base settings and the cloud flag from the app context.
        /// </summary>
        public NextGenDesignerBuildLambdaNameSetting(AppContext appContext, int databaseID) : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud, databaseID)
        {
        }
    }
}
