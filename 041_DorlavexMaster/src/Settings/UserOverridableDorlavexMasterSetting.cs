/*
 * Resolves a setting by name, preferring the current user's value and falling back to the global
 * one. The base class caches the first result, so this instance does not see later changes to
 * either value.
 */
namespace Dorlavex.Master.Settings;

public abstract class UserOverridableDorlavexMasterSetting<SettingValueType> : AbstractDorlavexSetting<SettingValueType>
{
    protected UserOverridableDorlavexMasterSetting(ISettingValueRepository settingRepository, string name)
    {
        SettingRepository = settingRepository;
        Name = name;
    }

    public string Name { get; }


    private ISettingValueRepository SettingRepository { get; }

    protected override string GenerateValue()
    {
        return SettingRepository.GetCurrentUserSettingValueOrDefault(Name)
               ?? SettingRepository.GetGlobalSettingValueOrDefault(Name);
    }
}
