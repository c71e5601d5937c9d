using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Vogen;
using System.Linq;
namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// Item type in Dorlavex services (in our database). Can be 'Standard' (white-wall synced item or direct database-to-Dorlavex synced item),
    /// 'SplitView' - semantic layer view with a reference to the Query.Item.Name (in SQL), or 'View'.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[System.CodeDom.Compiler.GeneratedCode("Vogen", "3.0.0.0")]
    [DebuggerTypeProxy(typeof(SyncItemTypeDebugView))]
    [DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
    
    [Instance("Standard", "Standard", "")]
[Instance("SplitView", "SplitView", "")]
[Instance("View", "View", "")]
    [JsonConverter(typeof(SyncItemTypeNewtonsoftJsonConverter))]
    
    public struct SyncItemType : System.IEquatable<SyncItemType>, System.IEquatable<string>, System.IComparable<SyncItemType>, System.IComparable 
    {
        private readonly bool _isInitialized;
        private readonly string? _value;
        private static Vogen.Validation Validate(string? value) {
            
            if (!ValidStrings.Contains(value))
            {
                return Vogen.Validation.Invalid($"Item type '{value}' is not one of {string.Join(", ", ValidStrings)}.");
            }
            return Validation.Ok;
        }

        private static List<string> ValidStrings { get; } = new List<string> {"Standard", "SplitView", "View"};
        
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
        public SyncItemType() 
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
        private SyncItemType (string? value) 
        {
            _value = value;
            _isInitialized = true;
        }
        
        /// <summary>
        /// Constructs a <see cref="SyncItemType"/> from the primitive value.
        /// </summary>
        /// <param name="value">The primitive value from which to create the value object.</param>
        /// <exception cref="Vogen.ValueObjectValidationException"> If unable to create a valid value object.</exception>
        /// <returns>A valid <see cref="SyncItemType"/></returns>
        public static SyncItemType From(string? value) {

            var instance = new SyncItemType(value);

            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]        
        public static explicit operator SyncItemType(string value) => From(value);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static explicit operator string(SyncItemType value)  => value.Value;
        
        /// <summary>
        /// Standard item type - either white-wall or direct database to Dorlavex synced.
        /// </summary>
        public static readonly SyncItemType Standard = new SyncItemType("Standard"); 
        
        /// <summary>
        /// SplitView item type.
        /// </summary>
        public static readonly SyncItemType SplitView = new SyncItemType("SplitView"); 
        
        /// <summary>
        /// The view item type.
        /// </summary>
        public static readonly SyncItemType View = new SyncItemType("View"); 

        private static SyncItemType Deserialize(string? value) {
            if (value == Standard.Value)
            {
                return Standard;
            }            if (value == SplitView.Value)
            {
                return SplitView;
            }            if (value == View.Value)
            {
                return View;
            }
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            var instance = new SyncItemType(value);
            
            return instance;
        }
        
        /// <inheritdoc />
        public readonly bool Equals(SyncItemType other) {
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
            
            return obj is SyncItemType other && Equals(other);
            
        }
        
        /// <summary>
        /// Determines whether two value objects are equal
        /// </summary>
        public static bool operator == (SyncItemType left, SyncItemType right) 
            => System.Object.Equals(left, right);

        /// <summary>
        /// Determines whether two value objects are not equal
        /// </summary>
        public static bool operator != (SyncItemType left, SyncItemType right) 
            => !(left == right);
        

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (SyncItemType left, string right) 
            => System.Object.Equals(left.Value, right);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (SyncItemType left, string right) 
            => !System.Object.Equals(left.Value, right);
        
        
        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (string left, SyncItemType right) 
            => System.Object.Equals(left, right.Value);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (string left, SyncItemType right) 
            => !System.Object.Equals(left, right.Value);
        

        /// <summary>
        /// Provides the ability to compare instances of this value object, or an instance of this value object and its primitive value.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value.</returns>
        public int CompareTo(SyncItemType other) {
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

            if (other is SyncItemType obj_SyncItemType) {
                return CompareTo(obj_SyncItemType);   
            }

            throw new System.ArgumentException(
                $"Cannot compare to object as it is not of type {nameof(SyncItemType)}", nameof(other));
            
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
        
        private class SyncItemTypeNewtonsoftJsonConverter : JsonConverter {
            
            public override bool CanConvert(Type objectType) {
                return objectType == typeof(SyncItemType);
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {
                var id = (SyncItemType)value!;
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
                return SyncItemType.Deserialize(underlying);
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

    internal sealed class SyncItemTypeDebugView
        {
            private readonly SyncItemType _t;
            
            private SyncItemTypeDebugView(SyncItemType t) {
                _t = t;
            }

            public bool IsInitialized => _t._isInitialized;
            public string? UnderlyingType => "System.String";
            
            public string? Value => !_t._isInitialized ? "[not initialized]" : _t._value!.ToString();

            public string? Conversions => "NewtonsoftJson";
        }
    }
}
