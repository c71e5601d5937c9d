using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Vogen;
using System.Text.RegularExpressions;
namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// Unique readable but not display-worthy name for an item in the sync data model.
    /// Not intended to be exposed to users. For SQL-source items will be the same as the table name.
    /// Also specifies which item in the metadata model maps to the query result model shape.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[System.CodeDom.Compiler.GeneratedCode("Vogen", "3.0.0.0")]
    [DebuggerTypeProxy(typeof(SyncItemNameDebugView))]
    [DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
    
    
    [JsonConverter(typeof(SyncItemNameNewtonsoftJsonConverter))]
    
    public struct SyncItemName : System.IEquatable<SyncItemName>, System.IEquatable<string>, System.IComparable<SyncItemName>, System.IComparable 
    {
        private static readonly Regex ItemNameRegex = new Regex("^[^\\.]+$", RegexOptions.Compiled);
        private readonly bool _isInitialized;
        private readonly string? _value;
        private static Vogen.Validation Validate(string? value) {
            
            if (value is null)
            {
                return Vogen.Validation.Invalid($"Sync Item Name cannot be null.");
            }                if (value.Length == 0)
            {
                return Vogen.Validation.Invalid($"Sync Item Name cannot be empty.");
            }                if (value.Length > 100)
            {
                return Vogen.Validation.Invalid($"Sync Item Name cannot be longer than 100 characters.");
            }                if (!ItemNameRegex.IsMatch(value))
            {
                return Vogen.Validation.Invalid($"Sync Item Name must match {ItemNameRegex}");
            }
            return Validation.Ok;
        }

        private static string NormalizeInput(string input) {
                        return input.Trim();
        }

        /// <summary>
        /// The underlying primitive value.
        /// </summary>
        public readonly string Value {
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
        public SyncItemName() 
        {
            _isInitialized = false;
            _value = null;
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
        private SyncItemName (string? value) 
        {
            _value = value;
            _isInitialized = true;
        }
        
        /// <summary>
        /// Constructs a <see cref="SyncItemName"/> from the primitive value.
        /// </summary>
        /// <param name="value">The primitive value from which to create the value object.</param>
        /// <exception cref="Vogen.ValueObjectValidationException"> If unable to create a valid value object.</exception>
        /// <returns>A valid <see cref="SyncItemName"/></returns>
        public static SyncItemName From(string? value) {

            value = NormalizeInput(value!);
            var instance = new SyncItemName(value);

            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]        
        public static explicit operator SyncItemName(string value) => From(value);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static explicit operator string(SyncItemName value)  => value.Value;
        
        private static SyncItemName Deserialize(string? value) {
            value = NormalizeInput(value!);
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            var instance = new SyncItemName(value);
            
            return instance;
        }
        
        /// <inheritdoc />
        public readonly bool Equals(SyncItemName other) {
            if (!_isInitialized || !other._isInitialized)
            {
                return false;
            }
            return EqualityComparer<string>.Default.Equals(Value, other.Value);            
        }

        /// <inheritdoc />
        public readonly bool Equals(string primitive) {
            return Value.Equals(primitive);
        }
        
        /// <inheritdoc />
        public override readonly bool Equals(object? obj) {
            
            return obj is SyncItemName other && Equals(other);
            
        }
        
        /// <summary>
        /// Determines whether two value objects are equal
        /// </summary>
        public static bool operator == (SyncItemName left, SyncItemName right) 
            => System.Object.Equals(left, right);

        /// <summary>
        /// Determines whether two value objects are not equal
        /// </summary>
        public static bool operator != (SyncItemName left, SyncItemName right) 
            => !(left == right);
        

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (SyncItemName left, string right) 
            => System.Object.Equals(left.Value, right);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (SyncItemName left, string right) 
            => !System.Object.Equals(left.Value, right);
        
        
        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (string left, SyncItemName right) 
            => System.Object.Equals(left, right.Value);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (string left, SyncItemName right) 
            => !System.Object.Equals(left, right.Value);
        

        /// <summary>
        /// Provides the ability to compare instances of this value object, or an instance of this value object and its primitive value.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value.</returns>
        public int CompareTo(SyncItemName other) {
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

            if (other is SyncItemName obj_SyncItemName) {
                return CompareTo(obj_SyncItemName);   
            }

            throw new System.ArgumentException(
                $"Cannot compare to object as it is not of type {nameof(SyncItemName)}", nameof(other));
            
        }

        
        /// <inheritdoc />
        public override readonly int GetHashCode() {
            
            return EqualityComparer<string>.Default.GetHashCode(_value!);
            
        }

        /// <summary>
        /// Returns the underlying value
        /// </summary>
        /// <returns>The underlying value</returns>
        public override readonly string ToString() {
            return Value.ToString();
        }
        
        private class SyncItemNameNewtonsoftJsonConverter : JsonConverter {
            
            public override bool CanConvert(Type objectType) {
                return objectType == typeof(SyncItemName);
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {
                var id = (SyncItemName)value!;
                serializer.Serialize(writer, id.Value);
            }

            public override object ReadJson(JsonReader reader, Type objectType,
                                            object? existingValue,
                                            JsonSerializer serializer)
            {
                var underlying = serializer.Deserialize<string?>(reader);

                if (underlying is null)
                {
                    return null!;
                }
                return SyncItemName.Deserialize(underlying);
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

    internal sealed class SyncItemNameDebugView
        {
            private readonly SyncItemName _t;
            
            private SyncItemNameDebugView(SyncItemName t) {
                _t = t;
            }

            public bool IsInitialized => _t._isInitialized;
            public string? UnderlyingType => "System.String";
            
            public string? Value => !_t._isInitialized ? "[not initialized]" : _t._value!.ToString();

            public string? Conversions => "NewtonsoftJson";
        }
    }
}
