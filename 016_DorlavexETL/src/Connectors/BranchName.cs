using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Dorlavex.ETL.Connectors
{
    /// <summary>
    /// A value object (<see href="https://blog.logrocket.com/primitive-obsession-c-value-objects/"/>) representing a BranchName.
    /// </summary>
    [JsonConverter(typeof(BranchNameNewtonsoftJsonConverter))]
    [DebuggerTypeProxy(typeof(BranchNameDebugView))]
    [DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
    [GeneratedCode("Vogen", "3.0.0.0")]
    [ExcludeFromCodeCoverage]

    public struct BranchName: IEquatable<BranchName>, IEquatable<string>, IComparable<BranchName>, IComparable
    {
        private readonly bool _isInitialized;
        private readonly string? _value;

        private const string TYPE_NAME = "Connector Branch Name";
        private const int MAX_LENGTH = 128;

        private static Vogen.Validation Validate(string? value)
        {
            if (value == null) { return Vogen.Validation.Invalid($"{TYPE_NAME} cannot be null."); }

            if (value.Length == 0) { return Vogen.Validation.Invalid($"{TYPE_NAME} cannot be empty."); }

            if (value.Length > MAX_LENGTH) { return Vogen.Validation.Invalid($"{TYPE_NAME} cannot be longer than {MAX_LENGTH} characters."); }

            return Vogen.Validation.Ok;
        }

        private static string? NormalizeInput(string? input)
        {
            return input?.Trim();
        }

        /// <summary>
        /// Gets the underlying value. Throws <see cref="Vogen.ValueObjectValidationException"/> if the instance is uninitialized.
        /// </summary>
        public readonly string Value
        {
            [DebuggerStepThrough]
            get
            {
                EnsureInitialized();
                return _value!;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerStepThrough]
        public BranchName()
        {
            _isInitialized = false;
            _value = default;
        }

        [DebuggerStepThrough]
        private BranchName(string? value)
        {
            _value = value;
            _isInitialized = true;
        }

        /// <summary>
        /// Creates a new instance of the value object.
        /// </summary>
        /// <param name="value">The primitive value</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the value is invalid according to the logic in the <c>Validate</c> method.</exception>
        public static BranchName From(string? value)
        {
            value = NormalizeInput(value);
            var instance = new BranchName(value);
            Vogen.Validation validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        /// <summary>
        /// Casts the primitive value to a <see cref="BranchName"/>.
        /// </summary>
        /// <param name="value">The underlying primitive value</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the value is invalid according to the logic in the <c>Validate</c> method.</exception>
        public static explicit operator BranchName(string? value) => From(value);

        /// <summary>
        /// Casts a <see cref="BranchName"/> to the underlying primitive value.
        /// </summary>
        /// <param name="value">The underlying value object</param>
        /// <exception cref="Vogen.ValueObjectValidationException">Thrown when the instance is uninitialized.</exception>
        public static explicit operator string?(BranchName value) => value.Value;

        private static BranchName Deserialize(string? value)
        {
            value = NormalizeInput(value);
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return new BranchName(value);
        }

        ///<inheritdoc/>
        public readonly bool Equals(BranchName other)
        {
            if (!_isInitialized)
            {
                return false;
            }

            if (!other._isInitialized)
            {
                return false;
            }

            return EqualityComparer<string?>.Default.Equals(Value, other.Value);
        }

        ///<inheritdoc/>
        public readonly bool Equals(string? primitive) => Value.Equals(primitive);

        ///<inheritdoc/>
        public override readonly bool Equals(object? obj) => obj is BranchName other && Equals(other);

        /// <inheritdoc />
        public static bool operator ==(BranchName left, BranchName right) => Equals(left, right);

        /// <inheritdoc />
        public static bool operator !=(BranchName left, BranchName right) => !(left == right);

        /// <inheritdoc />
        public static bool operator ==(BranchName left, string? right) => Equals(left.Value, right);

        /// <inheritdoc />
        public static bool operator !=(BranchName left, string? right) => !Equals(left.Value, right);

        /// <inheritdoc />
        public static bool operator ==(string? left, BranchName right) => Equals(left, right.Value);

        /// <inheritdoc />
        public static bool operator !=(string? left, BranchName right) => !Equals(left, right.Value);

        /// <inheritdoc />
        public int CompareTo(BranchName other) => Value.CompareTo(other.Value);

        /// <inheritdoc />
        public int CompareTo(object? other)
        {
            if (other is null)
            {
                // null is considered to be less than any value - https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/operators/comparison-operators#corresponding-types
                return 1;
            }

            if (other is BranchName y)
            {
                return CompareTo(y);
            }

            throw new ArgumentException($"Cannot compare to object as it is not of type BranchName", nameof(other));
        }

        ///<inheritdoc/>
        public override readonly int GetHashCode() => EqualityComparer<string?>.Default.GetHashCode(_value!);

        ///<inheritdoc/>
        public override readonly string ToString() => Value.ToString();

        private readonly void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new Vogen.ValueObjectValidationException("Use of uninitialized Value Object.");
            }
        }
        
        

        private class BranchNameNewtonsoftJsonConverter : JsonConverter{
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(BranchName);
            }
            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
            {
                var vo = (BranchName)value;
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

        internal sealed class BranchNameDebugView
        {
            private readonly BranchName _t;
            private BranchNameDebugView(BranchName t) => _t = t;
            public bool IsInitialized => _t._isInitialized;
            public string UnderlyingType => "System.String";
            public string? Value => _t._isInitialized ? _t._value?.ToString() : "[not initialized]";
            public string Conversions => "NewtonsoftJson";
        }

    }
}
