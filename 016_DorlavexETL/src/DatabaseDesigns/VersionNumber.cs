using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Newtonsoft.Json;

namespace Dorlavex.ETL.DatabaseDesigns
{
    /// <summary>
    /// A value object (<see href="https://blog.logrocket.com/primitive-obsession-c-value-objects/"/>) representing a VersionNumber.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonConverter(typeof(VersionNumberNewtonsoftJsonConverter))]
    [DebuggerTypeProxy(typeof(VersionNumberDebugView))]
    [DebuggerDisplay("Underlying type: System.Int32, Value = { _value }")]
    [GeneratedCode("Vogen", "3.0.0.0")]
    public struct VersionNumber: IEquatable<VersionNumber>, IEquatable<int>, IComparable<VersionNumber>, IComparable
    {
        private readonly bool _isInitialized;
        private readonly int _value;

        private static Vogen.Validation Validate(int value)
        {
            if (value <= 0) { return Vogen.Validation.Invalid($"Version Number must be greater than zero."); }

            return Vogen.Validation.Ok;
        }

        /// <summary>
        /// Gets the underlying value. Throws <see cref="Vogen.ValueObjectValidationException"/> if the instance is uninitialized.
        /// </summary>
        public readonly int Value
        {
            [DebuggerStepThrough]
            get
            {
                EnsureInitialized();
                return _value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerStepThrough]
        public VersionNumber()
        {
            _isInitialized = false;
            _value = default;
        }

        [DebuggerStepThrough]
        private VersionNumber(int value)
        {
            _value = value;
            _isInitialized = true;
        }

        /// <summary>
        /// Creates a new instance of the value object.
        /// </summary>
        /// <param name="value">The primitive value</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the value is invalid according to the logic in the <c>Validate</c> method.</exception>
        public static VersionNumber From(int value)
        {
            var instance = new VersionNumber(value);
            Vogen.Validation validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        /// <summary>
        /// Casts the primitive value to a <see cref="VersionNumber"/>.
        /// </summary>
        /// <param name="value">The underlying primitive value</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the value is invalid according to the logic in the <c>Validate</c> method.</exception>
        public static explicit operator VersionNumber(int value) => From(value);

        /// <summary>
        /// Casts a <see cref="VersionNumber"/> to the underlying primitive value.
        /// </summary>
        /// <param name="value">The underlying value object</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the instance is uninitialized.</exception>
        public static explicit operator int(VersionNumber value) => value.Value;

        private static VersionNumber Deserialize(int value)
        {
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return new VersionNumber(value);
        }

        ///<inheritdoc/>
        public readonly bool Equals(VersionNumber other)
        {
            if (!_isInitialized)
            {
                return false;
            }

            if (!other._isInitialized)
            {
                return false;
            }

            return EqualityComparer<int>.Default.Equals(Value, other.Value);
        }

        ///<inheritdoc/>
        public readonly bool Equals(int primitive) => Value.Equals(primitive);

        ///<inheritdoc/>
        public override readonly bool Equals(object obj) => obj is VersionNumber other && Equals(other);

        /// <inheritdoc />
        public static bool operator ==(VersionNumber left, VersionNumber right) => Equals(left, right);

        /// <inheritdoc />
        public static bool operator !=(VersionNumber left, VersionNumber right) => !(left == right);

        /// <inheritdoc />
        public static bool operator ==(VersionNumber left, int right) => Equals(left.Value, right);

        /// <inheritdoc />
        public static bool operator !=(VersionNumber left, int right) => !Equals(left.Value, right);

        /// <inheritdoc />
        public static bool operator ==(int left, VersionNumber right) => Equals(left, right.Value);

        /// <inheritdoc />
        public static bool operator !=(int left, VersionNumber right) => !Equals(left, right.Value);

        /// <inheritdoc />
        public int CompareTo(VersionNumber other) => Value.CompareTo(other.Value);

        /// <inheritdoc />
        public int CompareTo(object other)
        {
            if (other is null)
            {
                // null is considered to be less than any value - https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/operators/comparison-operators#corresponding-types
                return 1;
            }

            if (other is VersionNumber y)
            {
                return CompareTo(y);
            }

            throw new ArgumentException($"Cannot compare to object as it is not of type VersionNumber", nameof(other));
        }

        /// <inheritdoc />
        public static bool TryParse(
            string s,
            NumberStyles style,
            IFormatProvider provider,
            out VersionNumber result)
        {
            if (int.TryParse(s, style, provider, out var parsedValue) && Validate(parsedValue) == Vogen.Validation.Ok)
            {
                result = From(parsedValue);
                return true;
            }

            result = default;
            return false;
        }

        /// <inheritdoc />
        public static bool TryParse(string s, out VersionNumber result)
        {
            if (int.TryParse(s, out var parsedValue) && Validate(parsedValue) == Vogen.Validation.Ok)
            {
                result = From(parsedValue);
                return true;
            }

            result = default;
            return false;
        }

        ///<inheritdoc/>
        public override readonly int GetHashCode() => EqualityComparer<int>.Default.GetHashCode(_value);

        ///<inheritdoc/>
        public override readonly string ToString() => Value.ToString();

        private readonly void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new Vogen.ValueObjectValidationException("Use of uninitialized Value Object.");
            }
        }
        

        private class VersionNumberNewtonsoftJsonConverter : JsonConverter{
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(VersionNumber);
            }
            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
            {
                var vo = (VersionNumber)value;
                serializer.Serialize(writer, vo.Value);
            }
            public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
            {
                var deserialized = serializer.Deserialize<int?>(reader);
                if (deserialized is null)
                {
                    return null;
                }

                return Deserialize(deserialized.Value);
            }
        }

        internal sealed class VersionNumberDebugView
        {
            private readonly VersionNumber _t;
            private VersionNumberDebugView(VersionNumber t) => _t = t;
            public bool IsInitialized => _t._isInitialized;
            public string UnderlyingType => "System.Int32";
            public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";
            public string Conversions => "NewtonsoftJson";
        }

    }
}
