/*
 * Describes a CLR type by its name and lower-cased normalised name, plus an optional maximum
 * length allowed only for strings, and maps that to a column contract type code via
 * ToContractDataType. The constructor enforces the length rules, so every instance reaching the
 * mapping is consistent.
 */
using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.DataLoad.Tables
{
    public class ClrDataType
    {
        public const string NORMALISED_TYPE_NAME__STRING = "string";
        
        public string TypeName { get; }
        public Maybe<int> MaxStringLength { get; } = Maybe<int>.None;
        public string NormalisedTypeName { get; }

        public ClrDataType(Type type): this (type, Maybe<int>.None) 
        {
        }

        /// <summary>
        /// Rejects a length on any non-string type and any length below 1; e.g. (typeof(string), 0)
        /// and (typeof(int), 10) both throw ArgumentException.
        /// </summary>
        public ClrDataType(Type type, Maybe<int> maxStringLength)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            TypeName = type.Name;
            NormalisedTypeName = GetNormalisedClrTypeName(type);
            if(NormalisedTypeName != NORMALISED_TYPE_NAME__STRING && maxStringLength.HasValue)
                throw new ArgumentException($"{nameof(maxStringLength)} cannot have a value when {nameof(TypeName)} is '{TypeName}'.");
            if(maxStringLength.HasValue && maxStringLength.GetValueOrThrow() < 1)
                throw new ArgumentException($"{nameof(maxStringLength)} cannot be less than 1.");
            MaxStringLength = maxStringLength;
        }

        public static string GetNormalisedClrTypeName(Type type)
        {
            if (type == null) return null;
            // Type.Name carries no namespace or generic arguments, so typeof(int?) gives
            // "nullable`1" and later maps to "X:Nullable`1".
            return type.Name.Replace("System.", "").ToLowerInvariant();
        }

        public string ToContractDataType()
        {
            switch (NormalisedTypeName)
            {
                case "boolean": return "B";
                case "datetime": return "D2SCZ";
                case "byte":
                case "int":
                case "int16":
                case "int32": return "N0";
                case "int64": return "NB";
                case "decimal": return "N6";
                case "double":
                case "single": return "F";
                case NORMALISED_TYPE_NAME__STRING:
                    // No length gives "U", 255 gives "U255", and anything above 4000, e.g. 8000,
                    // is capped to "U4000".
                    return MaxStringLength
                        .Map(length => length > 4000
                            ? "U4000"
                            : $"U{length}")
                        .GetValueOrDefault("U");
                case "guid": return "UI";
                default: 
                    return $"X:{TypeName}";
            }
        }
    }
}
