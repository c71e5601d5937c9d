/*
 * Builds a Patch<T> from a dictionary of property names and raw values. For each type it reflects
 * once over the instance properties, public or not. It keeps only properties of type bool,
 * decimal, DateTime, int, string, an enum or a nullable of one of these, and caches one setter
 * strategy per property name. Incoming keys are matched to those names ignoring case. A key with
 * no match throws before any patch is returned, so a bad key leaves targets untouched. Values are
 * stored as given and only meet the setter when the patch is applied.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorlavex.Rebates.Domain.Patching
{
    public class PatchFactory
    {
        /// <summary>
        /// Shared by all Create calls. Under concurrent first use, GetOrAdd may run
        /// GetPropertySetters more than once for one type, but only one result is kept.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IDictionary<string, IPropertySetterStrategy>> _cache =
            new ConcurrentDictionary<Type, IDictionary<string, IPropertySetterStrategy>>();

        public Patch<T> Create<T>(IDictionary<string, object> dictionary)
        {
            var typeProperties = GetOrCreateSupportedPropertySetters<T>();

            var propertyChanges = new List<PropertyChange>();
            foreach (var keyValuePair in dictionary)
            {
                // We need to be more forgiving and support the passed in value being a different case in the dictionary.
                var key = typeProperties.GetKeyCaseInsensitive(keyValuePair.Key);
                if (key == null)
                {
                    throw new Exception($"Unknown or unsupported property '{keyValuePair.Key}'.");
                }
                
                // Values are not converted here: a string "5" for an int property is accepted now
                // and fails only when the setter is invoked.
                propertyChanges.Add(new PropertyChange(typeProperties[key], keyValuePair.Value));
            }

            return new Patch<T>(propertyChanges);
        }

        private static IDictionary<string, IPropertySetterStrategy> GetPropertySetters(Type type)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                // Filter to only consider the property as supported if it is a basic type.
                .Where(p =>
                {
                    if (IsSupportedValueType(p.PropertyType))
                    {
                        return true;
                    }

                    var nullableInnerType = Nullable.GetUnderlyingType(p.PropertyType);
                    if (nullableInnerType != null && IsSupportedValueType(nullableInnerType))
                    {
                        return true;
                    }
                    
                    return false;
                })
                .ToDictionary(p => p.Name, p => { IPropertySetterStrategy strategy = new SimpleValuePropertySetterStrategy(p.GetSetMethod(true));
                    return strategy;
                });
        }

        internal static bool IsSupportedValueType(Type type) =>
            type.EqualsOneOf(typeof(bool), typeof(decimal), typeof(DateTime), typeof(int), typeof(string))
            || type.IsEnum;

        private IDictionary<string, IPropertySetterStrategy> GetOrCreateSupportedPropertySetters<T>()
        {
            return _cache.GetOrAdd(typeof(T), GetPropertySetters);
        }
    }
}
