/*
 * Contract resolver that forces any property named BuildID, matched case-insensitively on any
 * type, to be serialized even when it would otherwise be ignored.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dorlavex.Master.Json;

public class BuiltProjectContractResolver : DefaultContractResolver
{
    protected override JsonProperty CreateProperty(
        MemberInfo member,
        MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);
        if (string.Equals(property.PropertyName, nameof(Master.Models.Project.Dimension.BuildID), StringComparison.OrdinalIgnoreCase))
        {
            property.Ignored = false;
        }

        return property;
    }

    /// <summary>
    /// A single shared instance, so the contracts it builds are cached once and reused.
    /// </summary>
    public static readonly BuiltProjectContractResolver Instance = new BuiltProjectContractResolver();
}
