/*
 * Serves as the base for settings whose string value is produced by the subclass's GenerateValue
 * on first read and then cached by a Lazy. A null result falls back to DefaultValue. The generic
 * subclass adds a typed view of that value.
 */
using Dorlavex.Master.Abstractions.Settings;
using System;

namespace Dorlavex.Master.Settings;

public abstract class AbstractDorlavexSetting : IDorlavexSetting
{
    protected AbstractDorlavexSetting()
    {
        LazyValue = new Lazy<string>(GenerateValue);
    }

    public string Value => LazyValue.Value??DefaultValue;

    protected virtual string DefaultValue => null;

    private Lazy<string> LazyValue { get; }

    protected abstract string GenerateValue();

    public bool ValueAsBool()
    {
        // Any value other than a case-insensitive "true", including null, yields false.
        bool.TryParse(Value, out var result);
        return result;
    }

    public T ValueAsEnum<T>() where T : struct
    {
        if (!typeof(T).IsEnum)
        {
            throw new NotSupportedException($"{typeof(T)} is not an enum type.");
        }

        // Case-insensitive. It throws when Value is null or names no member.
        return (T)Enum.Parse(typeof(T), Value, true);
    }
    
}

public abstract class AbstractDorlavexSetting<SettingValueType> : AbstractDorlavexSetting, IDorlavexSetting<SettingValueType> 
{
    public abstract SettingValueType TypedValue { get; }
}
