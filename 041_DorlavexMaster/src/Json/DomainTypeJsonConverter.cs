/*
 * Serializes and deserializes domain types with one shared set of Json.NET settings: camelCase
 * names, reference loops skipped, enums as camelCase strings, unions resolved through a
 * discriminator member, and dictionaries keyed by value objects. The settings and their converters
 * are built once, when the class is first used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JsonSubTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Dorlavex.UnionType;

namespace Dorlavex.Master.Json;

public static class DomainTypeJsonConverter
{
    private static JsonSerializerSettings Settings { get; } = new JsonSerializerSettings
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        Converters = GetConverters()
    };

    private static IList<JsonConverter> GetConverters()
    {
        IEnumerable<JsonConverter> YieldUnionConverters()
        {
            // The union registry is read only here, while the static settings are built; each
            // union gets a converter keyed on its DiscriminatedBy member, or on "type" without
            // that attribute, with each member type's short class name as its discriminator value.
            return UnionRegistry.GetAll().Select(u =>
            {
                var (unionType, unionMembers) = u;
                var member = unionType.GetCustomAttribute<DiscriminatedByAttribute>()?.Member ?? "type";
                var typeConverter = JsonSubtypesConverterBuilder.Of(unionType, member);
                foreach (var t in unionMembers) typeConverter.RegisterSubtype(t, t.Name);

                // Writing the discriminator when serializing lets the same converter read that
                // output back.
                return typeConverter.SerializeDiscriminatorProperty().Build();
            });
        }

        // When changing converter names, ensure anything existing that uses the old converter naming scheme 
        // is updated as we can't easily tell which definition valid JSON is sourced from - 
        // example: JobParametersExtractJsonConverter.
        return YieldEnumConverters()
            .Concat(YieldUnionConverters())
            .Append(new ValueObjectKeyedDictionaryConverter())
            .ToList();
    }

    public static T? Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, Settings);
    }

    public static string Serialize<T>(T item)
    {
        return JsonConvert.SerializeObject(item, typeof(T), Settings);
    }

    /// <summary>
    /// The true argument also lets reading accept enum values written as integers.
    /// </summary>
    static IEnumerable<JsonConverter> YieldEnumConverters()
    {
        // Independent of CamelCase naming settings above.
        yield return new StringEnumConverter(new CamelCaseNamingStrategy(), true);
    }
}
