/*
 * Reads and writes, as a JSON string, an identifier that holds an ordinal value, a global value or
 * both. Reading tries the ordinal parser first and then the global one. Writing turns every case
 * into the single form that WriteFormat picks, and asks the lookup whenever the stored value is in
 * the other form. The two parsers are built once for each closed generic type and shared by all
 * converter instances.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Dorlavex.Identity
{
    public class UnifiedGlobalIdentifierConverter<TOrdinal, TGlobal> : JsonConverter<Identifier<TOrdinal, TGlobal>>
        where TOrdinal : IOrdinalIdentifier<TOrdinal, TGlobal>
        where TGlobal : IGlobalIdentifier<TGlobal, TOrdinal>
    {
        static UnifiedGlobalIdentifierConverter()
        {
            ParseOrdinal = FromString<TOrdinal>();
            ParseGlobal = FromString<TGlobal>();
        }

        /// <summary>
        /// Binds to the type's public static MaybeParse(string) and compiles a delegate, so reads
        /// avoid reflection. If that method is missing, the static constructor throws and the
        /// converter type cannot be used.
        /// </summary>
        private static Func<string, Maybe<TValue>> FromString<TValue>()
        {
            MethodInfo parseMethod = typeof(TValue).GetMethod("MaybeParse", BindingFlags.Public | BindingFlags.Static);
            ParameterExpression rawString = Expression.Parameter(typeof(string), "raw");
            Expression<Func<string, Maybe<TValue>>> expression = Expression.Lambda<Func<string, Maybe<TValue>>>(
                Expression.Call(parseMethod, rawString),
                rawString);
            return expression.Compile();
        }

        public UnifiedGlobalIdentifierConverter(IIdentifierLookup<TOrdinal, TGlobal> lookup, Format writeFormat)
        {
            Lookup = lookup;
            WriteFormat = writeFormat;
        }

        private IIdentifierLookup<TOrdinal, TGlobal> Lookup { get; }
        private Format WriteFormat { get; }

        public static Func<string, Maybe<TOrdinal>> ParseOrdinal { get; }
        public static Func<string, Maybe<TGlobal>> ParseGlobal { get; }

        public override Identifier<TOrdinal, TGlobal>? ReadJson(JsonReader reader, Type objectType, Identifier<TOrdinal, TGlobal>? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null token gives a null identifier, and any other token is parsed from its
            // string form.
            if (reader.Value == null)
            {
                return null;
            }

            return StringToIdentifier(reader.Value.ToString());
        }

        /// <summary>
        /// Order matters here. "42" becomes an Ordinal before the Guid parser is tried, a Guid
        /// string fails the int parse and becomes a Global, and "-5" fails both and throws.
        /// </summary>
        public Identifier<TOrdinal, TGlobal> StringToIdentifier(string raw)
        {
            Maybe<TOrdinal> maybeOrdinal = ParseOrdinal(raw);
            if (maybeOrdinal.HasValue)
            {
                return new Identifier<TOrdinal, TGlobal>.Ordinal(maybeOrdinal.Value);
            }

            Maybe<TGlobal> maybeGlobal = ParseGlobal(raw);
            if (maybeGlobal.HasValue)
            {
                return new Identifier<TOrdinal, TGlobal>.Global(maybeGlobal.Value);
            }

            throw new ArgumentException($"unknown identifier: {raw}");
        }

        public override void WriteJson(JsonWriter writer, Identifier<TOrdinal, TGlobal>? value, JsonSerializer serializer)
        {
            // Each Format case handles all three identifier shapes, so the output always has one
            // form. Only Ordinal and Global are supported.
            switch (WriteFormat)
            {
                case Format.Ordinal:
                    value.Match(
                        ordinal => writer.WriteValue(ordinal.Value.ToString()),
                        global => writer.WriteValue(Lookup.GlobalToOrdinal(global.Value).ToString()),
                        all => writer.WriteValue(all.OrdinalValue.ToString())
                    );
                    break;

                case Format.Global:
                    value.Match(
                        ordinal => writer.WriteValue(Lookup.OrdinalToGlobal(ordinal.Value).ToString()),
                        global => writer.WriteValue(global.Value.ToString()),
                        all => writer.WriteValue(all.GlobalValue.ToString())
                    );
                    break;

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
