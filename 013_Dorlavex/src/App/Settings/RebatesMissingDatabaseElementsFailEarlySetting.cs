/*
 * Resolves the Rebates_MissingDatabaseElementsFailEarly flag, master global value first and cloud
 * value second, as a bool.
 */
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Settings;
using Dorlavex.Master.Models;
using Dorlavex.Rebates.Helpers;
using Shared.Web.Infrastructure;

namespace Dorlavex.App.Settings
{
    public class RebatesMissingDatabaseElementsFailEarlySetting : MasterOverridableDorlavexCloudSetting<bool>, IRebatesMissingDatabaseElementsFailEarlySetting
    {
        public RebatesMissingDatabaseElementsFailEarlySetting(ICloudGlobalSettingValueProvider cloudSettingsRepository, ISettingValueRepository masterSettingsRepository, bool isCloud) : base(cloudSettingsRepository, "Rebates_MissingDatabaseElementsFailEarly", masterSettingsRepository,  "Rebates_MissingDatabaseElementsFailEarly", isCloud)
        {
        }

        /// <summary>
        /// Built from any IAppContext; a null CloudContext gives a null cloud provider, which is
        /// read only when IsOnCloud is true.
        /// </summary>
        public RebatesMissingDatabaseElementsFailEarlySetting(IAppContext appContext) : this(appContext.CloudContext?.Settings, appContext.Master.BaseSettings, appContext.IsOnCloud)
        {
        }

        public override bool TypedValue
        {
            get
            {
                // A null or blank value defaults to true.
                if (string.IsNullOrWhiteSpace(Value)) return true;

                // Unparsable text such as "1" counts as false, not as the blank-value default.
                return bool.TryParse(Value, out bool val) && val;
            }
        }
    }
}
