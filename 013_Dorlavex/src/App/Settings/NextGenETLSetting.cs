/*
 * Reads the Feature_NextGenETL value for one database, using the same key for master and cloud,
 * and exposes it as a NextGenETLSettingValue enum.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Master.Settings;
namespace Dorlavex.App.Settings
{
    public class NextGenETLSetting : DatabaseMasterCloudCascadeSetting<NextGenETLSettingValue>, INextGenETLSetting
    {
        public NextGenETLSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud, int databaseID) : base(cloudSettingsRepository, "Feature_NextGenETL", masterSettingsRepository, "Feature_NextGenETL", isCloud, databaseID)
        {
        }

        public NextGenETLSetting(AppContext appContext, int databaseID) : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud, databaseID)
        {
        }

        /// <summary>
        /// Parses the resolved text by enum name through the base ValueAsEnum.
        /// </summary>
        public override NextGenETLSettingValue TypedValue => ValueAsEnum<NextGenETLSettingValue>();

        /// <summary>
        /// The default is the text "None", the name of NextGenETLSettingValue.None.
        /// </summary>
        protected override string DefaultValue => NextGenETLSettingValue.None.ToString();
    }
}
