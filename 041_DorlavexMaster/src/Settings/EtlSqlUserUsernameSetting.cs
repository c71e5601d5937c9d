/*
 * Reads the global setting named EtlSqlUserUsername, which the base class caches after the first
 * read.
 */
namespace Dorlavex.Master.Settings;

public class EtlSqlUserUsernameSetting : GlobalDorlavexMasterSetting, IEtlSqlUserUsernameSetting
{
    public EtlSqlUserUsernameSetting(ISettingValueRepository settingRepository)
        : base(settingRepository, "EtlSqlUserUsername")
    {
    }
}
