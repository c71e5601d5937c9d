using System.Collections.Generic;
using System.Linq;
using Vogen;

namespace Dorlavex.Identity
{
    /// <summary>
    /// Extensions for working with GlobalIdentifiers and database Ids.
    /// </summary>
    public static class GlobalIdentifierExtension
    {
        /// <summary>
        /// Converts a collection of GlobalIdentifiers received from a service into a corresponding list of database Ids.
        /// </summary>
        /// <typeparam name="T">The type of resource that this GlobalIdentifier refers to.</typeparam>
        /// <param name="globalIds">The serialized identifiers as strings.</param>
        /// <param name="globalIdLookup">Abstract lookup mechanism for converting the string.</param>
        /// <param name="path">The API path</param>
        /// <param name="allowNoLookup"></param>
        /// <returns></returns>
        public static IEnumerable<int> ToIds<T>(this IEnumerable<GlobalIdentifier> globalIds, IGlobalIdentifierLookup globalIdLookup, string path, bool allowNoLookup = true)
            where T : IGlobalIdentifiable<T, int>
            => globalIds.Select(id => id.ToId<T>(globalIdLookup, path, allowNoLookup)).ToList();

        /// <summary>
        /// Unwraps the typed id to its int and reuses the int overload, so both go through the same
        /// lookup.
        /// </summary>
        public static GlobalIdentifier ToGlobalId<T>(this T value, IGlobalIdentifierLookup globalIdLookup)
            where T : IGlobalIdentifiable<T, int>
            => ToGlobalId<T>(value.Value, globalIdLookup);

        /// <summary>
        /// The lookup is applied lazily; nothing is converted until the result is enumerated,
        /// unlike ToIds which materialises a list.
        /// </summary>
        public static IEnumerable<GlobalIdentifier> ToGlobalDs<T>(this IEnumerable<T> values, IGlobalIdentifierLookup globalIdLookup)
            where T : IGlobalIdentifiable<T, int>
            => ToGlobalIds<T>(values.Select(value => value.Value), globalIdLookup);

        public static GlobalIdentifier ToGlobalId<T>(this int value, IGlobalIdentifierLookup globalIdLookup)
            where T : IGlobalIdentifiable<T, int>
            => GlobalIdentifier.From(globalIdLookup.ToGlobalId<T>(value));

        /// <summary>
        /// Lazy as well: each enumeration calls the lookup again for every value.
        /// </summary>
        public static IEnumerable<GlobalIdentifier> ToGlobalIds<T>(this IEnumerable<int> values, IGlobalIdentifierLookup globalIdLookup)
            where T : IGlobalIdentifiable<T, int>
            => values.Select(value => GlobalIdentifier.From(globalIdLookup.ToGlobalId<T>(value)));
    }
}
