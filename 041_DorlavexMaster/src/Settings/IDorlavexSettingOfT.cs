namespace Dorlavex.Master.Abstractions.Settings
{
    /// <summary>A setting whose stored value is read as <typeparamref name="SettingValueType"/>.</summary>
    public interface IDorlavexSetting<SettingValueType> : IDorlavexSetting
    {
        SettingValueType TypedValue { get; }
    }
}
