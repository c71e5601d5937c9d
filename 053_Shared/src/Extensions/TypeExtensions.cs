/*
 * Reflection helpers on a Type: reading a constants class into a name-to-value map, checking or
 * listing public instance property names, and telling numeric types apart. IsNumericType builds on
 * IsIntegralNumericType, and both unwrap Nullable<T> first, so int? is classed like int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Shared.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The public constants and static read-only fields of a type (e.g. a constants class), by name.
        /// </summary>
        public static Dictionary<string, object> AsDictionary(this Type type)
        {
            // FlattenHierarchy also brings in public static fields of base classes. IsLiteral
            // picks const fields and IsInitOnly picks static readonly ones, and GetValue(null)
            // works because every field here is static.
            return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(f => f.IsLiteral || f.IsInitOnly)
                .ToDictionary(f => f.Name, f => f.GetValue(null));
        }

        public static bool HasProperty(this Type type, string propertyName, StringComparison comparison = StringComparison.Ordinal)
        {
            // A null name gives false. Passing OrdinalIgnoreCase lets "id" match a property named
            // "Id".
            return propertyName != null && type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Any(p => string.Equals(p.Name, propertyName, comparison));
        }

        /// <summary>
        /// Like <see cref="HasProperty"/>, counting only properties the type itself declares.
        /// </summary>
        public static bool HasNonInheritedProperty(this Type type, string propertyName, StringComparison comparison = StringComparison.Ordinal)
        {
            // DeclaredOnly leaves out properties the type inherits.
            return propertyName != null && type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Any(p => string.Equals(p.Name, propertyName, comparison));
        }

        public static IEnumerable<string> GetAllPropertyNames(this Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => p.Name);

        public static bool IsIntegralNumericType(this Type type)
        {
            // For example, typeof(long?) is checked as long.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort)
                || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong);
        }

        public static bool IsNumericType(this Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            // Char, bool and enum types give false.
            return underlying.IsIntegralNumericType() || underlying == typeof(float) || underlying == typeof(double) || underlying == typeof(decimal);
        }
    }
}
