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

[Instance("Daily", "Daily", "")]
[Instance("Monthly", "Monthly", "")]
[ExcludeFromCodeCoverage]
[GeneratedCode("Vogen", "3.0.0.0")]
[JsonConverter(typeof(SnapshotPeriodSystemTextJsonConverter))]
[TypeConverter(typeof(SnapshotPeriodTypeConverter))]
[DebuggerTypeProxy(typeof(SnapshotPeriodDebugView))]
[DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
public readonly partial struct SnapshotPeriod : IEquatable<SnapshotPeriod>, IEquatable<string>, IComparable<SnapshotPeriod>, IComparable
{
    private readonly bool _isInitialized;
    private readonly string _value;
    private static Validation Validate(string value) => 
        value != "Daily" && value != "Monthly" && !value.StartsWith("Custom - ")
        ? 
        Validation.Invalid("Snapshot period must be Daily, Monthly, or begin with 'Custom - '.") 
        : 
        Validation.Ok;
    public bool IsCustomPeriod() => ((System.String)this).StartsWith("Custom - ");

    public string Value
    {
        [DebuggerStepThrough]
        get
        {
            EnsureInitialized();
            return _value;
        }
    }

    [DebuggerStepThrough, EditorBrowsable(EditorBrowsableState.Never)  ]
    public SnapshotPeriod()
    {
        _isInitialized = false;
        _value = default;
    }

    [DebuggerStepThrough]
    private SnapshotPeriod(string value)
    {
        _value = value;
        _isInitialized = true;
    }

    /// <summary>
    /// Creates a new <see cref = "SnapshotPeriod" />.
    /// </summary>
    /// <param name="value">Value to create the <see cref = "SnapshotPeriod" /> from.</param>
    /// <exception cref="ValueObjectValidationException">Thrown when value supplied is not valid.</exception>
    public static SnapshotPeriod From(string value)
    {
        var instance = new SnapshotPeriod(value);
        var validation = Validate(value);
        if (validation != Validation.Ok)
            throw new ValueObjectValidationException(validation.ErrorMessage);
        return instance;
    }

    /// <summary>
    /// Creates a new <see cref = "SnapshotPeriod" /> from a string. 
    /// </summary>
    /// <param name = "value">Value to create from.</param>
    /// <exception cref="ValueObjectValidationException">Thrown when the value supplied is not valid.</exception>
    public static explicit operator SnapshotPeriod(string value) => From(value);

    /// <summary>
    /// Gets the underlying string from a <see cref = "SnapshotPeriod" />.
    /// </summary>
    /// <param name = "value">Value to convert.</param>
    public static explicit operator string(SnapshotPeriod value) => value.Value;

    public static readonly SnapshotPeriod Daily = new SnapshotPeriod("Daily");
    public static readonly SnapshotPeriod Monthly = new SnapshotPeriod("Monthly");

    /// <summary>
    /// Creates a new <see cref = "SnapshotPeriod" /> instance from a string.
    /// </summary>
    /// <param name="value">Value to create the <see cref = "SnapshotPeriod" /> from.</param>
    /// <returns>A <see cref = "SnapshotPeriod" />.</returns>
    private static SnapshotPeriod Deserialize(string value)
    {
        if (value == Daily.Value)
            return Daily;
        if (value == Monthly.Value)
            return Monthly;
        var validation = Validate(value);
        if (validation != Validation.Ok)
            throw new ValueObjectValidationException(validation.ErrorMessage);

        return new SnapshotPeriod(value);
    }
    public bool Equals(SnapshotPeriod other) => _isInitialized && other._isInitialized && EqualityComparer<string>.Default.Equals(Value, other.Value);
    public bool Equals(string primitive) => Value.Equals(primitive);

    public override bool Equals(object obj) => obj is SnapshotPeriod && Equals((SnapshotPeriod)obj);
    public static bool operator ==(SnapshotPeriod left, SnapshotPeriod right) => Equals(left, right);
    public static bool operator !=(SnapshotPeriod left, SnapshotPeriod right) => !(left == right);

    public static bool operator ==(SnapshotPeriod left, string right) => Equals(left.Value, right);
    public static bool operator !=(SnapshotPeriod left, string right) => !Equals(left.Value, right);

    public static bool operator ==(string left, SnapshotPeriod right) => Equals(left, right.Value);
    public static bool operator !=(string left, SnapshotPeriod right) => !Equals(left, right.Value);

    public int CompareTo(SnapshotPeriod other) => Value.CompareTo(other.Value);

    public int CompareTo(object other)
    {
        if (other is null)
            return 1;
        if (other is SnapshotPeriod tother)
            return CompareTo(tother);
        throw new ArgumentException("Cannot compare to object as it is not of type SnapshotPeriod", "other");
    }

    public override int GetHashCode() => EqualityComparer<string>.Default.GetHashCode(_value);
    public override string ToString() => Value.ToString();

    private void EnsureInitialized()
    {
        if (!_isInitialized)
            throw new ValueObjectValidationException("Use of uninitialized Value Object.");
    }

    private partial class SnapshotPeriodSystemTextJsonConverter : JsonConverter<SnapshotPeriod>
    {
        public override SnapshotPeriod Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
            => Deserialize(reader.GetString());

        public override void Write(Utf8JsonWriter writer, SnapshotPeriod value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.Value);
    }

    private class SnapshotPeriodTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
            => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string str)
                return Deserialize(str);
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type sourceType)
            => sourceType == typeof(string) || base.CanConvertTo(context, sourceType);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is SnapshotPeriod instance)
            {
                if (destinationType == typeof(string))
                    return instance.Value;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// A debugger view of the <see cref = "SnapshotPeriod" /> to make debugging easier.
    /// </summary>
    internal sealed class SnapshotPeriodDebugView
    {
        private readonly SnapshotPeriod _t;

        private SnapshotPeriodDebugView(SnapshotPeriod t) => _t = t;

        public bool IsInitialized => _t._isInitialized;
        public string UnderlyingType => "System.String";
        public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";
        public string Conversions => "Default";
    }
}
