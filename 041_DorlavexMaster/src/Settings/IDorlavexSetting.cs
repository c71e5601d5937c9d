namespace Dorlavex.Master.Abstractions.Settings
{
    /// <summary>A named setting's value as stored (null when unset and there is no default).</summary>
    public interface IDorlavexSetting
    {
        string Value { get; }
        bool ValueAsBool();
        T ValueAsEnum<T>() where T : struct;
    }
}
