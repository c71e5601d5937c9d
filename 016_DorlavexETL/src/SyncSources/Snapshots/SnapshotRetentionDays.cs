using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Vogen;

namespace Dorlavex.ETL.SyncSources.Snapshots;

[ExcludeFromCodeCoverage]
[GeneratedCode("Vogen", "3.0.0.0")]
[JsonConverter(typeof(SnapshotRetentionDaysSystemTextJsonConverter))]
[TypeConverter(typeof(SnapshotRetentionDaysTypeConverter))]
[DebuggerTypeProxy(typeof(SnapshotRetentionDaysDebugView))]
[DebuggerDisplay("Underlying type: System.Int32, Value = { _value }")]
public readonly partial struct SnapshotRetentionDays : IEquatable<SnapshotRetentionDays>, IEquatable<int>, IComparable<SnapshotRetentionDays>, IComparable
{
    private readonly bool _isInitialized;
    private readonly int _value;
    
    private static Validation Validate(int value) 
        => value < 0 || value > 9999 ? Validation.Invalid("Snapshot retention days must be between 0 and 9999.") : Validation.Ok;

    public int Value
    {
        [DebuggerStepThrough]
        get
        {
            EnsureInitialized();
            return _value;
        }
    }

    [DebuggerStepThrough, EditorBrowsable(EditorBrowsableState.Never)  ]
    public SnapshotRetentionDays()
    {
        _isInitialized = false;
        _value = default;
    }

    [DebuggerStepThrough]
    private SnapshotRetentionDays(int value)
    {
        _value = value;
        _isInitialized = true;
    }

    /// <summary>
    /// Creates a new <see cref = "SnapshotRetentionDays" />.
    /// </summary>
    /// <param name="value">Value to create the <see cref = "SnapshotRetentionDays" /> from.</param>
    /// <exception cref="ValueObjectValidationException">Thrown when value supplied is not valid.</exception>
    public static SnapshotRetentionDays From(int value)
    {
        var instance = new SnapshotRetentionDays(value);
        var validation = Validate(value);
        if (validation != Validation.Ok)
            throw new ValueObjectValidationException(validation.ErrorMessage);
        return instance;
    }

    /// <summary>
    /// Creates a new <see cref = "SnapshotRetentionDays" /> from a int. 
    /// </summary>
    /// <param name = "value">Value to create from.</param>
    /// <exception cref="ValueObjectValidationException">Thrown when the value supplied is not valid.</exception>
    public static explicit operator SnapshotRetentionDays(int value) => From(value);

    /// <summary>
    /// Gets the underlying int from a <see cref = "SnapshotRetentionDays" />.
    /// </summary>
    /// <param name = "value">Value to convert.</param>
    public static explicit operator int(SnapshotRetentionDays value) => value.Value;

    /// <summary>
    /// Creates a new <see cref = "SnapshotRetentionDays" /> instance from a int.
    /// </summary>
    /// <param name="value">Value to create the <see cref = "SnapshotRetentionDays" /> from.</param>
    /// <returns>A <see cref = "SnapshotRetentionDays" />.</returns>
    private static SnapshotRetentionDays Deserialize(int value)
    {
        var validation = Validate(value);
        if (validation != Validation.Ok)
            throw new ValueObjectValidationException(validation.ErrorMessage);

        return new SnapshotRetentionDays(value);
    }
    public bool Equals(SnapshotRetentionDays other) => _isInitialized && other._isInitialized && EqualityComparer<int>.Default.Equals(Value, other.Value);
    public bool Equals(int primitive) => Value.Equals(primitive);

    public override bool Equals(object obj) => obj is SnapshotRetentionDays && Equals((SnapshotRetentionDays)obj);
    public static bool operator ==(SnapshotRetentionDays left, SnapshotRetentionDays right) => Equals(left, right);
    public static bool operator !=(SnapshotRetentionDays left, SnapshotRetentionDays right) => !(left == right);

    public static bool operator ==(SnapshotRetentionDays left, int right) => Equals(left.Value, right);
    public static bool operator !=(SnapshotRetentionDays left, int right) => !Equals(left.Value, right);

    public static bool operator ==(int left, SnapshotRetentionDays right) => Equals(left, right.Value);
    public static bool operator !=(int left, SnapshotRetentionDays right) => !Equals(left, right.Value);

    public int CompareTo(SnapshotRetentionDays other) => Value.CompareTo(other.Value);

    public int CompareTo(object other)
    {
        if (other is null)
            return 1;
        if (other is SnapshotRetentionDays tother)
            return CompareTo(tother);
        throw new ArgumentException("Cannot compare to object as it is not of type SnapshotRetentionDays", "other");
    }

    public static bool TryParse(string s, NumberStyles style, IFormatProvider provider, out SnapshotRetentionDays result)
    {
        if (int.TryParse(s, style, provider, out var temp) && Validate(temp) == Validation.Ok)
        {
            result = From(temp);
            return true;
        }
        result = default;
        return false;
    }
    public static bool TryParse(string s, out SnapshotRetentionDays result)
    {
        if (int.TryParse(s, out var temp) && Validate(temp) == Validation.Ok)
        {
            result = From(temp);
            return true;
        }
        result = default;
        return false;
    }
    public override int GetHashCode() => EqualityComparer<int>.Default.GetHashCode(_value);
    public override string ToString() => Value.ToString();

    private void EnsureInitialized()
    {
        if (!_isInitialized)
            throw new ValueObjectValidationException("Use of uninitialized Value Object.");
    }

    private partial class SnapshotRetentionDaysSystemTextJsonConverter : JsonConverter<SnapshotRetentionDays>
    {
        public override SnapshotRetentionDays Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
            => Deserialize(reader.GetInt32());

        public override void Write(Utf8JsonWriter writer, SnapshotRetentionDays value, JsonSerializerOptions options)
            => writer.WriteNumberValue(value.Value);
    }

    private class SnapshotRetentionDaysTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
            => sourceType == typeof(int) || sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            switch (value)
            {
                case int i32:
                    return Deserialize(i32);
                case string str when !string.IsNullOrEmpty(str) && int.TryParse(str, out int parsed):
                    return Deserialize(parsed);
                default:
                    return base.ConvertFrom(context, culture, value);
            }
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type sourceType)
            => sourceType == typeof(int) || sourceType == typeof(string) || base.CanConvertTo(context, sourceType);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is SnapshotRetentionDays instance)
            {
                if (destinationType == typeof(int))
                    return instance.Value;

                if (destinationType == typeof(string))
                    return instance.Value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// A debugger view of the <see cref = "SnapshotRetentionDays" /> to make debugging easier.
    /// </summary>
    internal sealed class SnapshotRetentionDaysDebugView
    {
        private readonly SnapshotRetentionDays _t;

        private SnapshotRetentionDaysDebugView(SnapshotRetentionDays t) => _t = t;

        public bool IsInitialized => _t._isInitialized;
        public string UnderlyingType => "System.Int32";
        public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";
        public string Conversions => "Default";
    }
}
