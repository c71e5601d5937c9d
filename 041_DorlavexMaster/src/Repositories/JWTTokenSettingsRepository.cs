/*
 * Stores six string settings (AWS key ID, region, secret, KMS key ID, customer UUID and instance
 * UUID) as global values in IBaseSettingContext. Each property reads through
 * GetGlobalSettingValueOrDefault and writes through SetGlobalValue, using the same literal key for
 * both. Nothing here validates or caches values, so an unset setting comes back as whatever the
 * default lookup returns.
 */
using Microsoft.Extensions.DependencyInjection;

using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;

namespace Dorlavex.Master.Repositories
{
    public class JWTTokenSettingsRepository : IJWTTokenSettingsRepository
    {
        public JWTTokenSettingsRepository(IBaseSettingContext baseSettingContext)
        {
            BaseSettingContext = baseSettingContext;
        }
        /// <summary>
        /// The only dependency; it is set in the constructor and used by every property.
        /// </summary>
        private IBaseSettingContext BaseSettingContext { get; }

        #region Properties
        public string AWSKeyID
        {
            get => BaseSettingContext.GetGlobalSettingValueOrDefault("AWSKeyID");
            set => BaseSettingContext.SetGlobalValue("AWSKeyID", value, false);
        }

        public string AWSRegion
        {
            get => BaseSettingContext.GetGlobalSettingValueOrDefault("AWSRegion");
            set => BaseSettingContext.SetGlobalValue("AWSRegion", value, false);
        }

        /// <summary>
        /// Stored and returned as a plain string through the same global calls as the other values.
        /// </summary>
        public string AWSSecret
        {
            get => BaseSettingContext.GetGlobalSettingValueOrDefault("AWSSecret");
            set => BaseSettingContext.SetGlobalValue("AWSSecret", value, false);
        }

        public string KMSKeyID
        {
            get => BaseSettingContext.GetGlobalSettingValueOrDefault("KMSKeyID");
            set => BaseSettingContext.SetGlobalValue("KMSKeyID", value, false);
        }

        public string CustomerUUID
        {
            get => BaseSettingContext.GetGlobalSettingValueOrDefault("CustomerUUID");
            set => BaseSettingContext.SetGlobalValue("CustomerUUID", value, false);
        }

        public string InstanceUUID
        {
            get => BaseSettingContext.GetGlobalSettingValueOrDefault("InstanceUUID");
            set => BaseSettingContext.SetGlobalValue("InstanceUUID", value, false);
        }

        #endregion
    }
}
