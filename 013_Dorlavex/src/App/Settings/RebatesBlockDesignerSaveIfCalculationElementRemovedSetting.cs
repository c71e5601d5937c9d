/*
 * Resolves the Rebates_BlockDesignerSaveIfCalcElementRemoved flag from master settings first, then
 * from cloud settings through a lazily created provider.
 */
using Dorlavex.Cloud.Settings.Read;
using System;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;
using Dorlavex.Rebates.Helpers;

namespace Dorlavex.App.Settings
{
    public class RebatesBlockDesignerSaveIfCalculationElementRemovedSetting : MasterOverridableDorlavexCloudSetting<bool>, IRebatesBlockDesignerSaveIfCalculationElementRemovedSetting
    {
        public RebatesBlockDesignerSaveIfCalculationElementRemovedSetting(Lazy<ICloudGlobalSettingValueProvider> cloudSettingProvider, ISettingValueRepository masterSettingProvider, Shared.App.IIsCloudy isCloudy) : base(cloudSettingProvider, "Rebates_BlockDesignerSaveIfCalcElementRemoved", masterSettingProvider, "Rebates_BlockDesignerSaveIfCalcElementRemoved", isCloudy)
        {
        }
        public override bool TypedValue
        {
            get
            {
                // A missing or blank value means true, so the flag is on by default; otherwise
                // only text that bool.TryParse reads as true, such as "True", turns it on, and
                // "yes" turns it off.
                if (string.IsNullOrWhiteSpace(Value)) return true;

                return bool.TryParse(Value, out bool val) && val;
            }
        }
    }
}
