/*
 * A boolean setting named DisableUrlWidgetSecurityImprovements in both master and cloud. Its typed
 * value is true only when the resolved text parses as a boolean true.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Settings;
using Shared.Web.App;

namespace Dorlavex.App.Settings
{
    /// <summary>
    /// The setting to disable url widget security and use old style url widget for a database
    /// </summary>
    public class DisableUrlWidgetSecurityImprovementsSetting : MasterOverridableDorlavexCloudSetting<bool>
    {
        /// <inheritdoc />
        public DisableUrlWidgetSecurityImprovementsSetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud)
             : base(cloudSettingsRepository, "DisableUrlWidgetSecurityImprovements", masterSettingsRepository, "DisableUrlWidgetSecurityImprovements", isCloud)
        {
        }

        /// <summary>
        /// On premise, CloudContext may be null, so a null cloud settings provider is passed on to
        /// the base.
        /// </summary>
        public DisableUrlWidgetSecurityImprovementsSetting(AppContext appContext)
            : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud)
        {
        }
        /// <inheritdoc />
        public override bool TypedValue
        {
            get
            {
                // Defaults to false. bool.TryParse ignores case, so "TRUE" gives true, while
                // values such as "1" or "yes" fail to parse and stay false.
                bool toReturn = false;
                if (!string.IsNullOrWhiteSpace(Value) && bool.TryParse(Value, out bool value))
                {
                    toReturn = value;
                }

                return toReturn;
            }
        }
    }
}
