/*
 * Reads the global setting named DorlavexRebatesWebUrl, which the base class caches after the
 * first read.
 */
namespace Dorlavex.Master.Settings;

public class DorlavexRebatesWebUrlSetting : GlobalDorlavexMasterSetting, IDorlavexRebatesWebUrlSetting
{
    public DorlavexRebatesWebUrlSetting(ISettingValueRepository masterSettingsRepository)
        : base(masterSettingsRepository, "DorlavexRebatesWebUrl")
    {
    }
}
