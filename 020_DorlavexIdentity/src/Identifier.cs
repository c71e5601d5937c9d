/*
 * Defines an identifier union with three cases: one holding an ordinal value, one a global value,
 * and one holding both. It also lets System.ComponentModel turn strings into any of these types.
 * IdentifierTypeConverter checks the requested type, then builds, once per closed type, a delegate
 * that parses text through UnifiedGlobalIdentifierConverter<,> by reflection. Conversion back to
 * another type is refused.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Dorlavex.Identity
{
    [Dunet.Union]
    [TypeConverter(typeof(IdentifierTypeConverter))]
    public abstract partial record Identifier<TOrdinal, TGlobal>
        where TOrdinal : IOrdinalIdentifier<TOrdinal, TGlobal>
        where TGlobal : IGlobalIdentifier<TGlobal, TOrdinal>
    {
        public sealed partial record Ordinal([property: JsonIgnore] TOrdinal Value);
        public sealed partial record Global([property: JsonIgnore] TGlobal Value);
        public sealed partial record All([property: JsonIgnore] TOrdinal OrdinalValue, [property: JsonIgnore] TGlobal GlobalValue);
    }

    internal class IdentifierTypeConverter : System.ComponentModel.TypeConverter
    {
        /// <summary>
        /// Shared by all converter instances, so the reflection setup runs once per identifier
        /// type. GetOrAdd may still run the factory more than once under contention, but it keeps a
        /// single result.
        /// </summary>
        private static ConcurrentDictionary<Type, Func<string, object>> s_converters = new ConcurrentDictionary<Type, Func<string, object>>();
        private Func<string, object> _parsingMethod;

        public IdentifierTypeConverter(Type destinationType)
        {
            // Accepts the union base and its three case records; a non-generic type or any other
            // generic type throws ArgumentException.
            if (!destinationType.IsGenericType || (
                !(destinationType.GetGenericTypeDefinition() == typeof(Identifier<,>)) &&
                !(destinationType.GetGenericTypeDefinition() == typeof(Identifier<,>.Ordinal)) &&
                !(destinationType.GetGenericTypeDefinition() == typeof(Identifier<,>.Global)) &&
                !(destinationType.GetGenericTypeDefinition() == typeof(Identifier<,>.All)))
            )
            {
                throw new ArgumentException("Expected an identifier type for the identifier converter");
            }

            _parsingMethod = s_converters.GetOrAdd(
                destinationType,
                destType =>
                {
                    // Nested case types share the outer type's generic parameters, so
                    // Identifier<A,B>.Ordinal also yields [A, B] here.
                    var converterType = typeof(UnifiedGlobalIdentifierConverter<,>).MakeGenericType(destType.GetGenericArguments());
                    var convertMethod = converterType.GetMethod("StringToIdentifier");
                    // The first constructor returned by reflection is invoked with null and
                    // Format.Ordinal as its two arguments.
                    var converter = converterType.GetConstructors().First().Invoke(new object[] { null, Format.Ordinal });
                    return input => convertMethod.Invoke(converter, new object[] { input });
                }
            );
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object? ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value)
        {
            // A non-string value reaches the parser as null through the as cast.
            return _parsingMethod(value as string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType) => false;
        public override object? ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType) => throw new System.NotSupportedException();

    }

}
