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
    /// The place where the item came from in the old/pre-ETL world.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[System.CodeDom.Compiler.GeneratedCode("Vogen", "3.0.0.0")]
    [DebuggerTypeProxy(typeof(SyncItemOriginDebugView))]
    [DebuggerDisplay("Underlying type: System.String, Value = { _value }")]
    
    [Instance("View", "View", "")]
[Instance("SplitView", "SplitView", "")]
[Instance("APIv1", "APIv1", "")]
[Instance("APIv2", "APIv2", "")]
[Instance("CustomAction", "CustomAction", "")]
[Instance("Connector", "Connector", "")]
[Instance("DorlavexDatabaseTable", "DorlavexDatabaseTable", "")]
[Instance("PostSyncAction", "PostSyncAction", "")]
[Instance("Spreadsheet", "Spreadsheet", "")]
[Instance("SQL", "SQL", "")]
[Instance("SyncClient_File", "SyncClient_File", "")]
[Instance("SyncClient_Spreadsheet", "SyncClient_Spreadsheet", "")]
[Instance("SyncClient_SQL", "SyncClient_SQL", "")]
[Instance("Text", "Text", "")]
[Instance("Internal", "Internal", "")]
[Instance("FileUploader", "FileUploader", "")]
    [JsonConverter(typeof(SyncItemOriginNewtonsoftJsonConverter))]
    
    public struct SyncItemOrigin : System.IEquatable<SyncItemOrigin>, System.IEquatable<string>, System.IComparable<SyncItemOrigin>, System.IComparable 
    {
        private readonly bool _isInitialized;
        private readonly string? _value;
        private static Vogen.Validation Validate(string? value) {
            
            if (!ValidStrings.Contains(value))
            {
                return Vogen.Validation.Invalid($"Sync item origin '{value}' is not one of {string.Join(", ", ValidStrings)}.");
            }
            return Validation.Ok;
        }

        private static List<string> ValidStrings { get; } = new List<string> {"View", "SplitView", "APIv1", "APIv2", "CustomAction", "Connector", "DorlavexDatabaseTable", "PostSyncAction", "Spreadsheet", "SQL", "SyncClient_File", "SyncClient_Spreadsheet", "SyncClient_SQL", "Text", "Internal", "FileUploader"};
        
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
        public SyncItemOrigin() 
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
        private SyncItemOrigin (string? value) 
        {
            _value = value;
            _isInitialized = true;
        }
        
        /// <summary>
        /// Constructs a <see cref="SyncItemOrigin"/> from the primitive value.
        /// </summary>
        /// <param name="value">The primitive value from which to create the value object.</param>
        /// <exception cref="Vogen.ValueObjectValidationException"> If unable to create a valid value object.</exception>
        /// <returns>A valid <see cref="SyncItemOrigin"/></returns>
        public static SyncItemOrigin From(string? value) {

            var instance = new SyncItemOrigin(value);

            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            return instance;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]        
        public static explicit operator SyncItemOrigin(string value) => From(value);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static explicit operator string(SyncItemOrigin value)  => value.Value;
        
        /// <summary>
        /// The view item type (eg. default view). This is the normal 'View'.
        /// </summary>
        public static readonly SyncItemOrigin View = new SyncItemOrigin("View"); 
        
        /// <summary>
        /// The split-view item type.
        /// </summary>
        public static readonly SyncItemOrigin SplitView = new SyncItemOrigin("SplitView"); 
        
        /// <summary>
        /// Item origin for APIv1. Not possible anymore.
        /// </summary>
        public static readonly SyncItemOrigin APIv1 = new SyncItemOrigin("APIv1"); 
        
        /// <summary>
        /// Item origin for APIv2. Not possible anymore.
        /// </summary>
        public static readonly SyncItemOrigin APIv2 = new SyncItemOrigin("APIv2"); 
        
        /// <summary>
        /// Item origin for custom action. Not possible anymore.
        /// </summary>
        public static readonly SyncItemOrigin CustomAction = new SyncItemOrigin("CustomAction"); 
        
        /// <summary>
        /// Item origin for connector. Not possible anymore.
        /// </summary>
        public static readonly SyncItemOrigin Connector = new SyncItemOrigin("Connector"); 
        
        /// <summary>
        /// Item origin for Dorlavex Database tables
        /// </summary>
        public static readonly SyncItemOrigin DorlavexDatabaseTable = new SyncItemOrigin("DorlavexDatabaseTable"); 
        
        /// <summary>
        /// Item origin for Post Sync action. Not possible anymore.
        /// </summary>
        public static readonly SyncItemOrigin PostSyncAction = new SyncItemOrigin("PostSyncAction"); 
        
        /// <summary>
        /// Item origin for Spreadsheet.
        /// </summary>
        public static readonly SyncItemOrigin Spreadsheet = new SyncItemOrigin("Spreadsheet"); 
        
        /// <summary>
        /// Item origin for SQL.
        /// </summary>
        public static readonly SyncItemOrigin SQL = new SyncItemOrigin("SQL"); 
        
        /// <summary>
        /// Item origin for SyncClient file sync.
        /// </summary>
        public static readonly SyncItemOrigin SyncClient_File = new SyncItemOrigin("SyncClient_File"); 
        
        /// <summary>
        /// Item origin for SyncClient spreadsheet sync.
        /// </summary>
        public static readonly SyncItemOrigin SyncClient_Spreadsheet = new SyncItemOrigin("SyncClient_Spreadsheet"); 
        
        /// <summary>
        /// Item origin for SyncClient SQL sync.
        /// </summary>
        public static readonly SyncItemOrigin SyncClient_SQL = new SyncItemOrigin("SyncClient_SQL"); 
        
        /// <summary>
        /// Item origin for text.
        /// </summary>
        public static readonly SyncItemOrigin Text = new SyncItemOrigin("Text"); 
        
        /// <summary>
        /// Item origin for internal (with white-wall sync) buriers.
        /// </summary>
        public static readonly SyncItemOrigin Internal = new SyncItemOrigin("Internal"); 

        /// <summary>
        /// Item origin for file uploads.
        /// </summary>
        public static readonly SyncItemOrigin FileUploader = new SyncItemOrigin("FileUploader");

        private static SyncItemOrigin Deserialize(string? value) {
            if (value == View.Value)
            {
                return View;
            }            if (value == SplitView.Value)
            {
                return SplitView;
            }            if (value == APIv1.Value)
            {
                return APIv1;
            }            if (value == APIv2.Value)
            {
                return APIv2;
            }            if (value == CustomAction.Value)
            {
                return CustomAction;
            }            if (value == Connector.Value)
            {
                return Connector;
            }            if (value == DorlavexDatabaseTable.Value)
            {
                return DorlavexDatabaseTable;
            }            if (value == PostSyncAction.Value)
            {
                return PostSyncAction;
            }            if (value == Spreadsheet.Value)
            {
                return Spreadsheet;
            }            if (value == SQL.Value)
            {
                return SQL;
            }            if (value == SyncClient_File.Value)
            {
                return SyncClient_File;
            }            if (value == SyncClient_Spreadsheet.Value)
            {
                return SyncClient_Spreadsheet;
            }            if (value == SyncClient_SQL.Value)
            {
                return SyncClient_SQL;
            }            if (value == Text.Value)
            {
                return Text;
            }            if (value == Internal.Value)
            {
                return Internal;
            }            if (value == FileUploader.Value)
            {
                return FileUploader;
            }
            var validation = Validate(value);
            if (validation != Vogen.Validation.Ok)
            {                
                throw new Vogen.ValueObjectValidationException(validation.ErrorMessage!);
            }
            var instance = new SyncItemOrigin(value);
            
            return instance;
        }
        
        /// <inheritdoc />
        public readonly bool Equals(SyncItemOrigin other) {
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
            
            return obj is SyncItemOrigin other && Equals(other);
            
        }
        
        /// <summary>
        /// Determines whether two value objects are equal
        /// </summary>
        public static bool operator == (SyncItemOrigin left, SyncItemOrigin right) 
            => System.Object.Equals(left, right);

        /// <summary>
        /// Determines whether two value objects are not equal
        /// </summary>
        public static bool operator != (SyncItemOrigin left, SyncItemOrigin right) 
            => !(left == right);
        

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (SyncItemOrigin left, string right) 
            => System.Object.Equals(left.Value, right);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (SyncItemOrigin left, string right) 
            => !System.Object.Equals(left.Value, right);
        
        
        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are equal
        /// </summary>
        public static bool operator == (string left, SyncItemOrigin right) 
            => System.Object.Equals(left, right.Value);

        /// <summary>
        /// Determines whether the primitive value object underlying the and the primitive value are not equal
        /// </summary>
        public static bool operator != (string left, SyncItemOrigin right) 
            => !System.Object.Equals(left, right.Value);
        

        /// <summary>
        /// Provides the ability to compare instances of this value object, or an instance of this value object and its primitive value.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and the value.</returns>
        public int CompareTo(SyncItemOrigin other) {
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

            if (other is SyncItemOrigin obj_SyncItemOrigin) {
                return CompareTo(obj_SyncItemOrigin);   
            }

            throw new System.ArgumentException(
                $"Cannot compare to object as it is not of type {nameof(SyncItemOrigin)}", nameof(other));
            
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
        
        private class SyncItemOriginNewtonsoftJsonConverter : JsonConverter {
            
            public override bool CanConvert(Type objectType) {
                return objectType == typeof(SyncItemOrigin);
            }

            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {
                var id = (SyncItemOrigin)value!;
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
                return SyncItemOrigin.Deserialize(underlying);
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

    internal sealed class SyncItemOriginDebugView
        {
            private readonly SyncItemOrigin _t;
            
            private SyncItemOriginDebugView(SyncItemOrigin t) {
                _t = t;
            }

            public bool IsInitialized => _t._isInitialized;
            public string? UnderlyingType => "System.String";
            
            public string? Value => !_t._isInitialized ? "[not initialized]" : _t._value!.ToString();

            public string? Conversions => "NewtonsoftJson";
        }
    }
}
