using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorlavex.Master.Json;

/// <summary>
/// Reads a JSON object into a dictionary keyed by a value object that has its own JsonConverter
/// (the Vogen ids, e.g. ImmutableDictionary&lt;DatabaseId, RestrictionChange&gt;). Newtonsoft reads a
/// key of an IConvertible type with Convert.ChangeType, which cannot make an id from the key's
/// text; here each key is read as a JSON string through the id's converter instead. Writing is
/// left to Newtonsoft, which writes the key's ToString().
/// </summary>
internal class ValueObjectKeyedDictionaryConverter : JsonConverter
{
    private static readonly MethodInfo CreateImmutableRange = typeof(ImmutableDictionary).GetMethods()
        .Single(m => m.Name == nameof(ImmutableDictionary.CreateRange) && m.GetParameters().Length == 1);

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => KeyAndValueTypes(objectType) != null;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;

        var types = KeyAndValueTypes(objectType)!;
        var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(types));
        foreach (var property in JObject.Load(reader).Properties())
        {
            dictionary.Add(new JValue(property.Name).ToObject(types[0], serializer)!, property.Value.ToObject(types[1], serializer));
        }

        return IsImmutable(objectType)
            ? CreateImmutableRange.MakeGenericMethod(types).Invoke(null, new object[] { dictionary })
            : dictionary;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        => throw new NotSupportedException();

    private static bool IsImmutable(Type type)
        => type.GetGenericTypeDefinition() == typeof(ImmutableDictionary<,>) || type.GetGenericTypeDefinition() == typeof(IImmutableDictionary<,>);

    private static Type[]? KeyAndValueTypes(Type type)
    {
        if (!type.IsGenericType)
            return null;

        var definition = type.GetGenericTypeDefinition();
        if (!IsImmutable(type) && definition != typeof(Dictionary<,>) && definition != typeof(IDictionary<,>) && definition != typeof(IReadOnlyDictionary<,>))
            return null;

        var types = type.GetGenericArguments();
        return types[0].GetCustomAttribute<JsonConverterAttribute>() != null ? types : null;
    }
}
