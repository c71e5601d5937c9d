/*
 * Resolves a setting whose global value in the master settings store takes precedence over a
 * cloud-wide value, in a non-generic and a typed form. Both forms keep the provider, names and
 * cloud flag from their constructor and hand them to one static GenerateValue, so the lookup order
 * is defined in one place. The cloud provider is held as a Lazy, so it is created only when the
 * master value is missing and the process runs in a cloud context.
 */
using System;
using Dorlavex.Master.Settings;
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Master.Models;

namespace Dorlavex.App.Settings
{
    public abstract class MasterOverridableDorlavexCloudSetting : AbstractDorlavexSetting
    {
        private readonly string _cloudSettingName;
        /// <summary>
        /// Lazy so that building the setting never creates the cloud provider; its Value is first
        /// read inside GenerateValue.
        /// </summary>
        private readonly Lazy<ICloudGlobalSettingValueProvider> _cloudSettingProvider;
        private readonly Shared.App.IIsCloudy _isCloudy;
        private readonly string _masterSettingName;
        private readonly ISettingValueRepository _masterSettingProvider;

        protected MasterOverridableDorlavexCloudSetting(Lazy<ICloudGlobalSettingValueProvider> cloudSettingProvider, string cloudSettingName, ISettingValueRepository masterSettingProvider, string masterSettingName, Shared.App.IIsCloudy isCloudy)
        {
            _cloudSettingProvider = cloudSettingProvider;
            _cloudSettingName = cloudSettingName;
            _masterSettingProvider = masterSettingProvider;
            _masterSettingName = masterSettingName;
            _isCloudy = isCloudy;
        }

        /// <summary>
        /// Adapts an already-built provider and a plain bool to the main constructor by wrapping
        /// them in a Lazy and an ExplicitIsCloudy.
        /// </summary>
        [System.Obsolete]
        protected MasterOverridableDorlavexCloudSetting(ICloudGlobalSettingValueProvider cloudSettingProvider, string cloudSettingName, ISettingValueRepository masterSettingProvider, string masterSettingName, bool isCloudy) : this(new Lazy<ICloudGlobalSettingValueProvider>(() => cloudSettingProvider), cloudSettingName, masterSettingProvider, masterSettingName, new Shared.App.ExplicitIsCloudy(isCloudy))
        {
        }
        /// <summary>
        /// Used by both classes. A non-null master value wins even when it is an empty string,
        /// while null falls through to the cloud; outside the cloud, null is returned without
        /// touching the provider. For example, a null master value, cloud flag true and cloud value
        /// "x" give "x".
        /// </summary>
        internal static string GenerateValue(Lazy<ICloudGlobalSettingValueProvider> cloudSettingProvider, ISettingValueRepository masterSettingProvider, string cloudSettingName, string masterSettingName, Shared.App.IIsCloudy isCloud)
        {
            var masterSetting = masterSettingProvider.GetGlobalSettingValueOrDefault(masterSettingName);
            if (masterSetting != null) return masterSetting;
            if (!isCloud.Is) return null; //we don't want to hit the cloud if we aren't in a cloud context.
            return cloudSettingProvider.Value.GetSettingValueOrDefault(cloudSettingName);
        }
        protected override string GenerateValue()
        {
            return GenerateValue(_cloudSettingProvider, _masterSettingProvider, _cloudSettingName, _masterSettingName, _isCloudy);
        }
    }
    public abstract class MasterOverridableDorlavexCloudSetting<SettingValueType> : AbstractDorlavexSetting<SettingValueType>
    {
        private readonly string _cloudSettingName;
        private readonly Lazy<ICloudGlobalSettingValueProvider> _cloudSettingProvider;
        private readonly Shared.App.IIsCloudy _isCloudy;
        private readonly string _masterSettingName;
        private readonly ISettingValueRepository _masterSettingProvider;

        protected MasterOverridableDorlavexCloudSetting(Lazy<ICloudGlobalSettingValueProvider> cloudSettingProvider, string cloudSettingName, ISettingValueRepository masterSettingProvider, string masterSettingName, Shared.App.IIsCloudy isCloudy)
        {
            _cloudSettingProvider = cloudSettingProvider;
            _cloudSettingName = cloudSettingName;
            _masterSettingProvider = masterSettingProvider;
            _masterSettingName = masterSettingName;
            _isCloudy = isCloudy;
        }
        [System.Obsolete]
        protected MasterOverridableDorlavexCloudSetting(ICloudGlobalSettingValueProvider cloudSettingProvider, string cloudSettingName, ISettingValueRepository masterSettingProvider, string masterSettingName, bool isCloudy) : this(new Lazy<ICloudGlobalSettingValueProvider>(() => cloudSettingProvider), cloudSettingName, masterSettingProvider, masterSettingName, new Shared.App.ExplicitIsCloudy(isCloudy))
        {
        }
        /// <summary>
        /// Calls the non-generic class's static helper, so typed settings follow the same
        /// master-then-cloud order.
        /// </summary>
        protected override string GenerateValue()
        {
            return MasterOverridableDorlavexCloudSetting.GenerateValue(_cloudSettingProvider, _masterSettingProvider, _cloudSettingName, _masterSettingName, _isCloudy);
        }
    }
}
