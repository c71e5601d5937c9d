using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Dorlavex.ETL.DatabaseDesigns
{
    /// <summary>
    /// A value object (<see href="https://blog.logrocket.com/primitive-obsession-c-value-objects/"/>) representing a StreamName.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonConverter(typeof(StreamNameNewtonsoftJsonConverter))]
    [DebuggerTypeProxy(typeof(StreamNameDebugView))]
    [DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
    [GeneratedCode("Vogen", "3.0.0.0")]
    public readonly struct StreamName: IEquatable<StreamName>, IEquatable<string>, IComparable<StreamName>, IComparable
    {
        private readonly bool _isInitialized;
        private readonly string _value;
        private static Regex Regex { get; } = new(@"[\\\|@!?~<]");

        private static Vogen.Validation Validate(string value)
        {
            if (value == null) { return Vogen.Validation.Invalid($"Stream Name cannot be null."); }

            if (value.Length == 0) { return Vogen.Validation.Invalid($"Stream Name cannot be empty."); }

            if (value.Length > 50) { return Vogen.Validation.Invalid($"Stream Name {value} cannot be longer than 50 characters."); }

            if (Regex.IsMatch(value)) { return Vogen.Validation.Invalid($"Stream Name {value} must not match {Regex}"); }

            return Vogen.Validation.Ok;
        }

        private static string NormalizeInput(string input)
        {
            return input?.Trim();
        }

        /// <summary>
        /// Gets the underlying value. Throws <see cref="Vogen.ValueObjectValidationException"/> if the instance is uninitialized.
        /// </summary>
        public string Value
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
        public StreamName()
        {
            _isInitialized = false;
            _value = default;
        }

        [DebuggerStepThrough]
        private StreamName(string value)
        {
            _value = value;
            _isInitialized = true;
        }

        /// <summary>
        /// Creates a new instance of the value object.
        /// </summary>
        /// <param name="value">The primitive value</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the value is invalid according to the logic in the <c>Validate</c> method.</exception>
        public static StreamName From(string value)
        {
            value = NormalizeInput(value);
            var instance = new StreamName(value);
            Vogen.Validation validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        /// <summary>
        /// Casts the primitive value to a <see cref="StreamName"/>.
        /// </summary>
        /// <param name="value">The underlying primitive value</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the value is invalid according to the logic in the <c>Validate</c> method.</exception>
        public static explicit operator StreamName(string value) => From(value);

        /// <summary>
        /// Casts a <see cref="StreamName"/> to the underlying primitive value.
        /// </summary>
        /// <param name="value">The underlying value object</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the instance is uninitialized.</exception>
        public static explicit operator string(StreamName value) => value.Value;

        private static StreamName Deserialize(string value)
        {
            value = NormalizeInput(value);
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return new StreamName(value);
        }

        ///<inheritdoc/>
        public bool Equals(StreamName other)
        {
            if (!_isInitialized)
            {
                return false;
            }

            if (!other._isInitialized)
            {
                return false;
            }

            return EqualityComparer<string>.Default.Equals(Value, other.Value);
        }

        ///<inheritdoc/>
        public bool Equals(string primitive) => Value.Equals(primitive);

        ///<inheritdoc/>
        public override bool Equals(object obj) => obj is StreamName other && Equals(other);

        /// <inheritdoc />
        public static bool operator ==(StreamName left, StreamName right) => Equals(left, right);

        /// <inheritdoc />
        public static bool operator !=(StreamName left, StreamName right) => !(left == right);

        /// <inheritdoc />
        public static bool operator ==(StreamName left, string right) => Equals(left.Value, right);

        /// <inheritdoc />
        public static bool operator !=(StreamName left, string right) => !Equals(left.Value, right);

        /// <inheritdoc />
        public static bool operator ==(string left, StreamName right) => Equals(left, right.Value);

        /// <inheritdoc />
        public static bool operator !=(string left, StreamName right) => !Equals(left, right.Value);

        /// <inheritdoc />
        public int CompareTo(StreamName other) => Value.CompareTo(other.Value);

        /// <inheritdoc />
        public int CompareTo(object other)
        {
            if (other is null)
            {
                // null is considered to be less than any value - https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/operators/comparison-operators#corresponding-types
                return 1;
            }

            if (other is StreamName y)
            {
                return CompareTo(y);
            }

            throw new ArgumentException($"Cannot compare to object as it is not of type StreamName", nameof(other));
        }

        ///<inheritdoc/>
        public override int GetHashCode() => EqualityComparer<string>.Default.GetHashCode(_value);

        ///<inheritdoc/>
        public override string ToString() => Value.ToString();

        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new Vogen.ValueObjectValidationException("Use of uninitialized Value Object.");
            }
        }
        
        internal sealed class StreamNameDebugView
        {
            private readonly StreamName _t;
            private StreamNameDebugView(StreamName t) => _t = t;
            public bool IsInitialized => _t._isInitialized;
            public string UnderlyingType => "System.String";
            public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";
            public string Conversions => "NewtonsoftJson";
        }

        private class StreamNameNewtonsoftJsonConverter : Newtonsoft.Json.JsonConverter{
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(StreamName);
            }
            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
            {
                var vo = (StreamName)value;
                serializer.Serialize(writer, vo.Value);
            }
            public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
            {
                var deserialized = serializer.Deserialize<string>(reader);
                if (deserialized is null)
                {
                    return null;
                }

                return Deserialize(deserialized);
            }
        }
    }
}
