using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Vogen;
namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// Unique identifier for a sync item in the ETL metadata model. Use SyncItemId.None for unsaved items.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[System.CodeDom.Compiler.GeneratedCode("Vogen", "3.0.0.0")]
    [DebuggerTypeProxy(typeof(SyncItemIdDebugView))]
    [DebuggerDisplay("Underlying type: System.Int32, Value = { _value }")]
    
    [Instance("None", 0, "")]
    [JsonConverter(typeof(SyncItemIdNewtonsoftJsonConverter))]
    
    public struct SyncItemId : System.IEquatable<SyncItemId>, System.IEquatable<int>, System.IComparable<SyncItemId>, System.IComparable 
    {
        private readonly bool _isInitialized;
        private readonly int _value;
        private static Vogen.Validation Validate(int value) {
            
            if (value <= 0)
            {
                return Vogen.Validation.Invalid($"ID must be greater than zero, got {value}");
            }
                        return Validation.Ok;
        }

        /// <summary>
        /// The underlying primitive value.
        /// </summary>
        public readonly int Value {
            [DebuggerStepThrough]
            get {
                EnsureInitialized();
                return _value!;
            }
        }

        /// <summary>
        /// Do not use this constructor as it creates the value object in an invalid state.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerStepThrough]
        public SyncItemId() 
        {
            _isInitialized = false;
            _value = 0;
        }
        
        /// <summary>
        /// Constructs a Value Object around a primitive value. Do not construct here if you need validation of the primitive. For example: ProductName can't be too short/long, so we would write:
        /// <code>
        /// ProductName name = ProductName.From("some long name");
        /// string primitive = name.Value;
        /// </code>
        /// </summary>
        /// <param name="value">The underlying value.</param>
        [DebuggerStepThrough]
        private SyncItemId (int value) 
        {
            _value = value;
            _isInitialized = true;
        }
        
        /// <summary>
        /// Constructs a <see cref="SyncItemId"/> from the primitive value.
        /// </summary>
        /// <param name="value">The primitive value from which to create the value object.</param>
        /// <exception cref="Vogen.ValueObjectValidationException"> If unable to create a valid value object.</exception>
        /// <returns>A valid <see cref="SyncItemId"/></returns>
        public static SyncItemId From(int value) {

            var instance = new SyncItemId(value);

            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]        
        public static explicit operator SyncItemId(int value) => From(value);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static explicit operator int(SyncItemId value)  => value.Value;
        
        /// <summary>
        /// Parses the string into the underlying primitive and creates the value object from it. Returns false if the parsed value is not valid.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="result">The created value object, or default if the string could not be parsed.</param>
        /// <returns>False if the string could not be parsed.</returns>
        public static bool TryParse(string s, System.Globalization.NumberStyles style, System.IFormatProvider provider, out SyncItemId result) {
            if (int.TryParse(s, style, provider, out var value) && Validate(value) == Vogen.Validation.Ok)
            {
                result = From(value);
                return true;
            }
            result = default;
            return false;
        }

        /// <summary>
        /// Parses the string into the underlying primitive and creates the value object from it. Returns false if the parsed value is not valid.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="result">The created value object, or default if the string could not be parsed.</param>
        /// <returns>False if the string could not be parsed.</returns>
        public static bool TryParse(string s, out SyncItemId result) {
            if (int.TryParse(s, out var value) && Validate(value) == Vogen.Validation.Ok)
            {
                result = From(value);
                return true;
            }
            result = default;
            return false;
        }



        private static SyncItemId Deserialize(int value) {
            if (value == None.Value)
            {
                return None;
            }
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            var instance = new SyncItemId(value);
            
            return instance;
        }
        
        /// <inheritdoc />
        public readonly bool Equals(SyncItemId other) {
            if (!_isInitialized || !other._isInitialized)
            {
                return false;
            }
            return EqualityComparer<int>.Default.Equals(Value, other.Value);            
        }

        /// <inheritdoc />
        public readonly bool Equals(int primitive) {
            return Value.Equals(primitive);
        }
        
        /// <inheritdoc />
        public override readonly bool Equals(object? obj) {
            
            return obj is SyncItemId other && Equals(other);
            
        }
        
        /// <summary>
        /// Determines whether two value objects are equal
        /// </summary>
        public static bool operator == (SyncItemId left, SyncItemId right) 
            => System.Object.Equals(left, right);

        /// <summary>
        /// Determines whether two value objects are not equal
        /// </summary>
        public static bool operator != (SyncItemId left, SyncItemId right) 
            => !(left == right);
        

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (SyncItemId left, int right) 
            => System.Object.Equals(left.Value, right);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (SyncItemId left, int right) 
            => !System.Object.Equals(left.Value, right);
        
        
        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (int left, SyncItemId right) 
            => System.Object.Equals(left, right.Value);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (int left, SyncItemId right) 
            => !System.Object.Equals(left, right.Value);
        

        /// <summary>
        /// Provides the ability to compare instances of this value object, or an instance of this value object and its primitive value.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value.</returns>
        public int CompareTo(SyncItemId other) {
                        return Value.CompareTo(other.Value);
        }

        /// <summary>
        /// Provides the ability to compare instances of this value object, or an instance of this value object and its primitive value.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value.</returns>
        public int CompareTo(object? other) {
            if (other == null) {
                return 1;
            }

            if (other is SyncItemId objKey) {
                return CompareTo(objKey);   
            }

            throw new System.ArgumentException(
                $"Cannot compare to object as it is not of type {nameof(SyncItemId)}", nameof(other));
            
        }

        
        /// <inheritdoc />
        public override readonly int GetHashCode() {
            
            return EqualityComparer<int>.Default.GetHashCode(_value!);
            
        }

        /// <summary>
        /// Returns the underlying value
        /// </summary>
        /// <returns>The underlying value</returns>
        public override readonly string ToString() {
            return Value.ToString();
        }

        /// <summary>
        /// The value object for items that have not been saved yet.
        /// </summary>
        public static readonly SyncItemId None = new SyncItemId(0);
        
        private class SyncItemIdNewtonsoftJsonConverter : JsonConverter {
            
            public override bool CanConvert(Type objectType) {
                return objectType == typeof(SyncItemId);
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {
                var id = (SyncItemId)value!;
                serializer.Serialize(writer, id.Value);
            }

            public override object ReadJson(JsonReader reader, Type objectType,
                                            object? existingValue,
                                            JsonSerializer serializer)
            {
                var underlying = serializer.Deserialize<int?>(reader);

                if (underlying is null)
                {
                    return null!;
                }
                return SyncItemId.Deserialize(underlying!.Value);
            }
        }



        /// <summary>
        /// Throws a <see cref="ValueObjectValidationException" /> if the value object has not been initialised.
        /// </summary>
        private readonly void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new Vogen.ValueObjectValidationException($"Use of uninitialized Value Object.");
            }
        }

    internal sealed class SyncItemIdDebugView
        {
            private readonly SyncItemId _t;
            
            private SyncItemIdDebugView(SyncItemId t) {
                _t = t;
            }

            public bool IsInitialized => _t._isInitialized;
            public string? UnderlyingType => "System.Int32";
            
            public string? Value => !_t._isInitialized ? "[not initialized]" : _t._value!.ToString();

            public string? Conversions => "NewtonsoftJson";
        }
    }
}
