/*
 * Supplies a setting's value by looking its name up among the repository's global settings. The
 * base class calls GenerateValue once, caches the result and falls back to DefaultValue when it is
 * null.
 */
namespace Dorlavex.Master.Settings;

public abstract class GlobalDorlavexMasterSetting : AbstractDorlavexSetting
{
    protected GlobalDorlavexMasterSetting(ISettingValueRepository settingRepository, string name)
    {
        SettingRepository = settingRepository;
        Name = name;
    }

    public string Name { get; }

    private ISettingValueRepository SettingRepository { get; }

    protected override string GenerateValue()
    {
        return SettingRepository.GetGlobalSettingValueOrDefault(Name);
    }
}
