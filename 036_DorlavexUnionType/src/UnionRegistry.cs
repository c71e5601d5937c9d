/*
 * Scans every assembly loaded in the current app domain for types marked with an attribute named
 * "Dunet.UnionAttribute" and maps each to the types that derive from it. The map is built once,
 * when the class is first used, so assemblies loaded afterwards are never included. Lookups and
 * enumeration only read it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;

namespace Dorlavex.UnionType
{
    public class UnionRegistry
    {
        static Dictionary<Type, Type[]> MembersByType { get; } = BuildRegistry();

        /// <summary>
        /// On a miss this returns false and memberTypes is null.
        /// </summary>
        public static bool TryGetMemberTypes(Type unionType, out Type[] memberTypes) => MembersByType.TryGetValue(unionType, out memberTypes);

        public static IEnumerable<(Type UnionType, Type[] MemberTypes)> GetAll() => MembersByType.Select(kvp => (UnionType: kvp.Key, MemberTypes: kvp.Value));

        private static Dictionary<Type, Type[]> BuildRegistry() =>
            EnumerateUnions().ToDictionary(i => i.UnionType, i => i.MemberTypes);

        internal static IEnumerable<(Type UnionType, Type[] MemberTypes)> EnumerateUnions()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[]? types = null;

                try
                {
                    // If GetTypes throws, types stays null and the whole assembly is skipped.
                    types = assembly.GetTypes();
                }
                catch
                {

                }

                if (types == null)
                    continue;

                foreach (var type in types)
                {
                    var hasAttribute = false;

                    try
                    {
                        // The attribute is matched by full name, so it needs no reference to that
                        // attribute's assembly. A failure while reading attributes counts as
                        // unmarked.
                        hasAttribute = type.CustomAttributes.Any(a => a.AttributeType.FullName == "Dunet.UnionAttribute");
                    }
                    catch
                    {

                    }

                    if (!hasAttribute)
                        continue;

                    // Members are direct or indirect subclasses, and only from the union's own
                    // assembly.
                    var childTypes = type.Assembly.GetTypes().Where(s => s.IsSubclassOf(type)).ToArray();

                    yield return (UnionType: type, MemberTypes: childTypes);
                }
            }
        }
    }
}
