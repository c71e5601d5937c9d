/*
 * Exposes the global SyncS3PartVersionsPerItemLimit setting as an int. When the setting is unset
 * or is not an integer, the limit is 5.
 */
using Dorlavex.Master.Abstractions;

namespace Dorlavex.Master.Settings.TypedValues
{
    public class SyncS3PartVersionsPerItemSetting : GlobalDorlavexMasterSetting<int>, ISyncS3PartVersionsPerItemSetting
    {
        public SyncS3PartVersionsPerItemSetting(
            ISettingValueRepository masterSettingsRepository)
            : base(masterSettingsRepository, "SyncS3PartVersionsPerItemLimit")
        {
        }

        public override int TypedValue
        {
            get
            {
                // For example, "abc" or "" gives 5, while "12" gives 12 and "-1" gives -1, since
                // negative numbers are not filtered out.
                if (Value is null || !int.TryParse(Value, out var limit))
                {
                    return DEFAULT_VERSIONS_PER_ITEM_LIMIT;
                }

                return limit;
            }
        }

        public int VersionsPerItemLimit => TypedValue;

        private const int DEFAULT_VERSIONS_PER_ITEM_LIMIT = 5;
    }
}
