using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Shared.Extensions
{
    public static class PropertyCopyExtensions
    {
        /// <summary>
        /// Copies the source's public property values onto the target's writable public properties
        /// of the same name whose type accepts them (a T onto a T?, too). With
        /// <paramref name="include"/> only those names are copied; names in <paramref name="exclude"/>
        /// never are; <paramref name="propertyMap"/> maps a target name to a differently named source
        /// property. Properties without a match are left as they are. Returns the target.
        /// </summary>
        public static T CopyProperties<T>(this T target, object source, IEnumerable<string> include = null, IEnumerable<string> exclude = null, IDictionary<string, string> propertyMap = null)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (source == null) return target;

            var included = include == null ? null : new HashSet<string>(include, StringComparer.Ordinal);
            var excluded = exclude == null ? new HashSet<string>() : new HashSet<string>(exclude, StringComparer.Ordinal);
            var sourceProperties = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var targetProperty in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!targetProperty.CanWrite || targetProperty.SetMethod?.IsPublic != true || targetProperty.GetIndexParameters().Length > 0)
                    continue;
                if (included != null && !included.Contains(targetProperty.Name))
                    continue;
                if (excluded.Contains(targetProperty.Name))
                    continue;

                var sourceName = propertyMap != null && propertyMap.TryGetValue(targetProperty.Name, out var mapped) ? mapped : targetProperty.Name;
                if (!sourceProperties.TryGetValue(sourceName, out var sourceProperty))
                    continue;

                var targetType = targetProperty.PropertyType;
                var sourceType = sourceProperty.PropertyType;
                if (!targetType.IsAssignableFrom(sourceType) && Nullable.GetUnderlyingType(targetType) != sourceType)
                    continue;

                targetProperty.SetValue(target, sourceProperty.GetValue(source));
            }

            return target;
        }
    }
}
