using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Shared.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Copies the source's public property values onto the target's writable public properties
        /// of the same name whose type accepts them (a T onto a T?, too). With
        /// <paramref name="includeProperties"/> only those names are copied; names in
        /// <paramref name="readOnlyProperties"/> never are (both matched ignoring case);
        /// <paramref name="modelToEntityPropertiesMap"/> maps a source property name to the differently
        /// named target property. Properties without a match are left as they are. Returns the target.
        /// </summary>
        public static T CopyProperties<T>(this T target, object source, IEnumerable<string> includeProperties = null, IEnumerable<string> readOnlyProperties = null, IDictionary<string, string> modelToEntityPropertiesMap = null)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (source == null) return target;

            var included = includeProperties == null ? null : new HashSet<string>(includeProperties, StringComparer.OrdinalIgnoreCase);
            var excluded = readOnlyProperties == null ? new HashSet<string>() : new HashSet<string>(readOnlyProperties, StringComparer.OrdinalIgnoreCase);

            foreach (var sourceProperty in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!sourceProperty.CanRead || sourceProperty.GetIndexParameters().Length > 0)
                    continue;
                if (included != null && !included.Contains(sourceProperty.Name))
                    continue;
                if (excluded.Contains(sourceProperty.Name))
                    continue;

                var targetName = modelToEntityPropertiesMap != null && modelToEntityPropertiesMap.TryGetValue(sourceProperty.Name, out var mapped) ? mapped : sourceProperty.Name;
                var targetProperty = target.GetType().GetProperty(targetName, BindingFlags.Public | BindingFlags.Instance);
                if (targetProperty == null || !targetProperty.CanWrite || targetProperty.SetMethod?.IsPublic != true || targetProperty.GetIndexParameters().Length > 0)
                    continue;

                var targetType = targetProperty.PropertyType;
                var sourceType = sourceProperty.PropertyType;
                if (!targetType.IsAssignableFrom(sourceType) && Nullable.GetUnderlyingType(targetType) != sourceType)
                    continue;

                targetProperty.SetValue(target, sourceProperty.GetValue(source));
            }

            return target;
        }

        /// <summary>
        /// The map with its keys and values swapped (a model-to-entity name map read the other way).
        /// </summary>
        public static Dictionary<string, string> Reverse(this Dictionary<string, string> map) =>
            map.ToDictionary(kv => kv.Value, kv => kv.Key, map.Comparer);
    }
}
