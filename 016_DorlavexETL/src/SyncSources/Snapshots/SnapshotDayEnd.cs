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
[JsonConverter(typeof(SnapshotDayEndSystemTextJsonConverter))]
[TypeConverter(typeof(SnapshotDayEndTypeConverter))]
[DebuggerTypeProxy(typeof(SnapshotDayEndDebugView))]
[DebuggerDisplay("Underlying type: System.TimeSpan, Value = { _value }")]
public readonly partial struct SnapshotDayEnd : IEquatable<SnapshotDayEnd>, IEquatable<System.TimeSpan>, IComparable<SnapshotDayEnd>, IComparable
{
    private readonly bool _isInitialized;
    private readonly System.TimeSpan _value;

    public static CSharpFunctionalExtensions.Maybe<SnapshotDayEnd> FromOptional(System.TimeSpan? value) =>
        value.HasValue
        ? From(value.Value)
        : CSharpFunctionalExtensions.Maybe<SnapshotDayEnd>.None;

    public System.TimeSpan Value
    {
        [DebuggerStepThrough]
        get
        {
            EnsureInitialized();
            return _value;
        }
    }

    [DebuggerStepThrough, EditorBrowsable(EditorBrowsableState.Never)  ]
    public SnapshotDayEnd()
    {
        _isInitialized = false;
        _value = default;
    }

    [DebuggerStepThrough]
    private SnapshotDayEnd(System.TimeSpan value)
    {
        _value = value;
        _isInitialized = true;
    }

    /// <summary>
    /// Creates a new <see cref = "SnapshotDayEnd" />.
    /// </summary>
    /// <param name="value">Value to create the <see cref = "SnapshotDayEnd" /> from.</param>
    /// <exception cref="ValueObjectValidationException">Thrown when value supplied is not valid.</exception>
    public static SnapshotDayEnd From(System.TimeSpan value)
    {
        var instance = new SnapshotDayEnd(value);
        var validation = Validate(value);
        if (validation != Validation.Ok)
            throw new ValueObjectValidationException(validation.ErrorMessage);
        return instance;
    }

    /// <summary>
    /// Creates a new <see cref = "SnapshotDayEnd" /> from a TimeSpan. 
    /// </summary>
    /// <param name = "value">Value to create from.</param>
    /// <exception cref="ValueObjectValidationException">Thrown when the value supplied is not valid.</exception>
    public static explicit operator SnapshotDayEnd(System.TimeSpan value) => From(value);

    /// <summary>
    /// Gets the underlying TimeSpan from a <see cref = "SnapshotDayEnd" />.
    /// </summary>
    /// <param name = "value">Value to convert.</param>
    public static explicit operator System.TimeSpan(SnapshotDayEnd value) => value.Value;

    /// <summary>
    /// Creates a new <see cref = "SnapshotDayEnd" /> instance from a TimeSpan.
    /// </summary>
    /// <param name="value">Value to create the <see cref = "SnapshotDayEnd" /> from.</param>
    /// <returns>A <see cref = "SnapshotDayEnd" />.</returns>
    private static SnapshotDayEnd Deserialize(System.TimeSpan value)
    {
        var validation = Validate(value);
        if (validation != Validation.Ok)
            throw new ValueObjectValidationException(validation.ErrorMessage);

        return new SnapshotDayEnd(value);
    }
    public bool Equals(SnapshotDayEnd other) => _isInitialized && other._isInitialized && EqualityComparer<System.TimeSpan>.Default.Equals(Value, other.Value);
    public bool Equals(System.TimeSpan primitive) => Value.Equals(primitive);

    public override bool Equals(object obj) => obj is SnapshotDayEnd && Equals((SnapshotDayEnd)obj);
    public static bool operator ==(SnapshotDayEnd left, SnapshotDayEnd right) => Equals(left, right);
    public static bool operator !=(SnapshotDayEnd left, SnapshotDayEnd right) => !(left == right);

    public static bool operator ==(SnapshotDayEnd left, System.TimeSpan right) => Equals(left.Value, right);
    public static bool operator !=(SnapshotDayEnd left, System.TimeSpan right) => !Equals(left.Value, right);

    public static bool operator ==(System.TimeSpan left, SnapshotDayEnd right) => Equals(left, right.Value);
    public static bool operator !=(System.TimeSpan left, SnapshotDayEnd right) => !Equals(left, right.Value);

    public int CompareTo(SnapshotDayEnd other) => Value.CompareTo(other.Value);

    public int CompareTo(object other)
    {
        if (other is null)
            return 1;
        if (other is SnapshotDayEnd tother)
            return CompareTo(tother);
        throw new ArgumentException("Cannot compare to object as it is not of type SnapshotDayEnd", "other");
    }

    public static bool TryParse(string input, IFormatProvider formatProvider, out SnapshotDayEnd result)
    {
        if (System.TimeSpan.TryParse(input, formatProvider, out var temp) && Validate(temp) == Validation.Ok)
        {
            result = From(temp);
            return true;
        }
        result = default;
        return false;
    }
    public static bool TryParse(string s, out SnapshotDayEnd result)
    {
        if (System.TimeSpan.TryParse(s, out var temp) && Validate(temp) == Validation.Ok)
        {
            result = From(temp);
            return true;
        }
        result = default;
        return false;
    }
    public override int GetHashCode() => EqualityComparer<System.TimeSpan>.Default.GetHashCode(_value);
    public override string ToString() => Value.ToString();

    private void EnsureInitialized()
    {
        if (!_isInitialized)
            throw new ValueObjectValidationException("Use of uninitialized Value Object.");
    }

    private partial class SnapshotDayEndSystemTextJsonConverter : JsonConverter<SnapshotDayEnd>
    {
        public override SnapshotDayEnd Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
            => Deserialize(JsonSerializer.Deserialize<System.TimeSpan>(ref reader, options));

        public override void Write(Utf8JsonWriter writer, SnapshotDayEnd value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, value.Value);
    }

    private class SnapshotDayEndTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
            => sourceType == typeof(System.TimeSpan);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => Deserialize((System.TimeSpan)value);

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type sourceType)
            => sourceType == typeof(System.TimeSpan);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is SnapshotDayEnd instance)
                return instance.Value;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// A debugger view of the <see cref = "SnapshotDayEnd" /> to make debugging easier.
    /// </summary>
    internal sealed class SnapshotDayEndDebugView
    {
        private readonly SnapshotDayEnd _t;

        private SnapshotDayEndDebugView(SnapshotDayEnd t) => _t = t;

        public bool IsInitialized => _t._isInitialized;
        public string UnderlyingType => "System.TimeSpan";
        public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";
        public string Conversions => "Default";
    }

    /// <summary>
    /// Validates the <see cref = "SnapshotDayEnd" />.
    /// </summary>
    private static Validation Validate(System.TimeSpan value) 
    {  
        if (value.TotalHours > 24)
            return Validation.Invalid("Cannot be more than 24 hours");

        return Validation.Ok;
    }
}
