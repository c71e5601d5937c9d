using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.Connectors.Configuration
{
    /// <summary>
    /// Indicates the type / enforced content of a source connector config parameter.
    /// </summary>
    [Instance("Text", "Text", "")]
    [Instance("Secret", "Secret", "")]
    [Instance("Private", "Private", "")]
    [ExcludeFromCodeCoverage]
    [System.CodeDom.Compiler.GeneratedCode("Vogen", "3.0.0.0")]
    [JsonConverter(typeof(ParameterTypeNewtonsoftJsonConverter))]
    [DebuggerTypeProxy(typeof(ParameterTypeDebugView))]
    [DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
    public partial struct ParameterType : IEquatable<ParameterType>, IEquatable<string>, IComparable<ParameterType>, IComparable
    {
        private const string TYPE_NAME = "Parameter Type";

        private readonly bool _isInitialized;
        private readonly string _value;

        // Must add the types to "ALLOWED_VALUES" so they deserialise correctly.
        public static readonly ParameterType Text = new ParameterType("Text");
        public static readonly ParameterType Secret = new ParameterType("Secret");
        public static readonly ParameterType Private = new ParameterType("Private");

        private static string[] ALLOWED_VALUES = new[] { "Text", "Secret", "Private" };

        private static Validation Validate(string value)
        {
            if (value == null)
            {
                return Validation.Invalid($"{TYPE_NAME} cannot be null.");
            }

            if (!ALLOWED_VALUES.Contains(value))
            {
                return Validation.Invalid($"{TYPE_NAME} must be one of 'Text', 'Secret' or 'Private'.");
            }

            return Validation.Ok;
        }

        private static string NormalizeInput(string input) => input.Trim();

        public readonly string Value
        {
            [DebuggerStepThrough]
            get
            {
                EnsureInitialized();
                return _value;
            }
        }

        [DebuggerStepThrough]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ParameterType()
        {
            _isInitialized = false;
            _value = null!;
        }

        [DebuggerStepThrough]
        private ParameterType(string value)
        {
            _value = value;
            _isInitialized = true;
        }

        public static ParameterType From(string value)
        {
            value = NormalizeInput(value);
            var instance = new ParameterType(value);
            var validation = Validate(value);
            if (validation != Validation.Ok)
            {
                throw new ValueObjectValidationException(validation.ErrorMessage);
            }

            return instance;
        }

        public static explicit operator ParameterType(string value) => From(value);

        public static explicit operator string(ParameterType value) => value.Value;

        private static ParameterType Deserialize(string value)
        {
            value = NormalizeInput(value);
            if (value == Text.Value)
            {
                return Text;
            }

            if (value == Secret.Value)
            {
                return Secret;
            }

            if (value == Private.Value)
            {
                return Private;
            }

            var validation = Validate(value);
            if (validation != Validation.Ok)
            {
                throw new ValueObjectValidationException(validation.ErrorMessage);
            }

            return new ParameterType(value);
        }

        public readonly bool Equals(ParameterType other)
        {
            if (!_isInitialized || !other._isInitialized)
            {
                return false;
            }

            return EqualityComparer<string>.Default.Equals(Value, other.Value);
        }

        public readonly bool Equals(string primitive) => Value.Equals(primitive);

        public override readonly bool Equals(object? obj) => obj is ParameterType other && Equals(other);

        public static bool operator ==(ParameterType left, ParameterType right) => Equals(left, right);

        public static bool operator !=(ParameterType left, ParameterType right) => !(left == right);

        public static bool operator ==(ParameterType left, string right) => Equals(left.Value, right);

        public static bool operator !=(ParameterType left, string right) => !Equals(left.Value, right);

        public static bool operator ==(string left, ParameterType right) => Equals(left, right.Value);

        public static bool operator !=(string left, ParameterType right) => !Equals(left, right.Value);

        public int CompareTo(ParameterType other) => Value.CompareTo(other.Value);

        public int CompareTo(object? other)
        {
            if (other == null)
            {
                return 1;
            }

            if (other is ParameterType typed)
            {
                return CompareTo(typed);
            }

            throw new ArgumentException("Cannot compare to object as it is not of type ParameterType", nameof(other));
        }

        public override readonly int GetHashCode() => EqualityComparer<string>.Default.GetHashCode(_value);

        public override readonly string ToString() => Value.ToString();

        private readonly void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new ValueObjectValidationException("Use of uninitialized Value Object.");
            }
        }
    }
}
