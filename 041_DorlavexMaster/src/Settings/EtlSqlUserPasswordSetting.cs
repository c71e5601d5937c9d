/*
 * Reads the global setting named EtlSqlUserPassword, which the base class caches after the first
 * read.
 */
namespace Dorlavex.Master.Settings;

public class EtlSqlUserPasswordSetting : GlobalDorlavexMasterSetting, IEtlSqlUserPasswordSetting
{
    public EtlSqlUserPasswordSetting(ISettingValueRepository settingRepository)
        : base(settingRepository, "EtlSqlUserPassword")
    {
    }
}
