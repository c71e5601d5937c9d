using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.Master.Connectors
{

    [Instance("None", 0, "")]
    [ExcludeFromCodeCoverage]
    [GeneratedCode("Vogen", "3.0.0.0")]
    [JsonConverter(typeof(ConnectorParameterIdNewtonsoftJsonConverter))]
    [DebuggerTypeProxy(typeof(ConnectorParameterIdDebugView))]
    [DebuggerDisplay("Underlying type: System.Int32, Value = { _value }")]
    public readonly struct ConnectorParameterId : IEquatable<ConnectorParameterId>, IEquatable<int>, IComparable<ConnectorParameterId>, IComparable
    {
#pragma warning disable CS0649
        private readonly bool _isInitialized;
        private readonly int _value;
#pragma warning disable CA2225
        public static implicit operator ConnectorParameterId(string value) => From(int.Parse(value));
#pragma warning restore CA2225
#pragma warning restore CS0649

        private static Validation Validate(int value)
        {
            if (value <= 0)
            {
                return Validation.Invalid("Connector Parameter ID must be greater than zero.");
            }

            return Validation.Ok;
        }

        public int Value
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
        public ConnectorParameterId()
        {
            this._isInitialized = false;
            this._value = default(int);
        }


        [DebuggerStepThrough]
        private ConnectorParameterId(int value)
        {
            this._value = value;
            this._isInitialized = true;
        }

        public static ConnectorParameterId From(int value)
        {
            var instance = new ConnectorParameterId(value);
            var validation = Validate(value);
            if (validation != Validation.Ok)
                throw new ValueObjectValidationException(validation.ErrorMessage);

            return instance;
        }

        public static readonly ConnectorParameterId None = new ConnectorParameterId(0);

        public static explicit operator ConnectorParameterId(int value) => From(value);

        public static explicit operator int(ConnectorParameterId value) => value.Value;

        private static ConnectorParameterId Deserialize(int value)
        {
            if (value == None.Value)
            {
                return None;
            }

            var validation = Validate(value);

            if (validation != Validation.Ok)
                throw new ValueObjectValidationException(validation.ErrorMessage);

            return new ConnectorParameterId(value);
        }

        public bool Equals(ConnectorParameterId other)
        {
            if (!this._isInitialized || !other._isInitialized)
                return false;

            return EqualityComparer<int>.Default.Equals(Value, other.Value);
        }

        public bool Equals(int primitive)
        {
            return Value.Equals(primitive);
        }

        public override bool Equals(object obj)
        {
            return obj is ConnectorParameterId && Equals((ConnectorParameterId)obj);
        }

        public static bool operator ==(ConnectorParameterId left, ConnectorParameterId right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConnectorParameterId left, ConnectorParameterId right)
        {
            return !(left == right);
        }

        public static bool operator ==(ConnectorParameterId left, int right)
        {
            return object.Equals(left.Value, right);
        }

        public static bool operator !=(ConnectorParameterId left, int right)
        {
            return !object.Equals(left.Value, right);
        }

        public static bool operator ==(int left, ConnectorParameterId right)
        {
            return object.Equals(left, right.Value);
        }

        public static bool operator !=(int left, ConnectorParameterId right)
        {
            return !object.Equals(left, right.Value);
        }

        public int CompareTo(ConnectorParameterId other)
        {
            return Value.CompareTo(other.Value);
        }

        public int CompareTo(object other)
        {
            if (other == null)
                return 1;

            if (other is ConnectorParameterId converted)
                return CompareTo(converted);

            throw new ArgumentException("Cannot compare to object as it is not of type ConnectorParameterId", "other");
        }

        public static bool TryParse(string s, out ConnectorParameterId result)
        {
            var success = int.TryParse(s, out int temp) && Validate(temp) == Validation.Ok;

            if (success)
            {
                result = From(temp);
                return true;
            }

            result = default(ConnectorParameterId);
            return false;
        }

        public static bool TryParse(string s, System.Globalization.NumberStyles style, IFormatProvider provider, out ConnectorParameterId result)
        {
            var success = int.TryParse(s, style, provider, out int temp) && Validate(temp) == Validation.Ok;

            if (success)
            {
                result = From(temp);
                return true;
            }

            result = default(ConnectorParameterId);
            return false;
        }

        public override int GetHashCode()
        {
            return EqualityComparer<int>.Default.GetHashCode(_value);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        private void EnsureInitialized()
        {
            if (!_isInitialized)
                throw new ValueObjectValidationException("Use of uninitialized Value Object.");
        }

        private class ConnectorParameterIdNewtonsoftJsonConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(ConnectorParameterId);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var id = (ConnectorParameterId)value;
                serializer.Serialize(writer, id.Value);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var x = serializer.Deserialize<int?>(reader);
                return x.HasValue ? ConnectorParameterId.Deserialize(x.Value) : (ConnectorParameterId)(string)null;
            }
        }



        internal sealed class ConnectorParameterIdDebugView
        {
            private readonly ConnectorParameterId _t;

            private ConnectorParameterIdDebugView(ConnectorParameterId t)
            {
                _t = t;
            } 
            
            public bool IsInitialized => _t._isInitialized;
            
            public string UnderlyingType => "System.Int32";            

            public string Value => _t._isInitialized ? _t._value.ToString() : "[not initialized]";
            
            public string Conversions => null + "NewtonsoftJson";
           
        }
    }


}
