/*
 * Dictionary utilities that find keys without regard to case, flatten a dictionary of sequences
 * into a lookup, and copy entries between dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Domain
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns the stored key that matches under invariant-culture ignore-case rules, or null
        /// if none matches. SingleOrDefault throws if two keys differ only by case.
        /// </summary>
        public static string GetKeyCaseInsensitive<T>(this IDictionary<string, T> dictionary, string caseInsensitiveKey)
        {
            return dictionary.Keys.SingleOrDefault(k => k.Equals(caseInsensitiveKey, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Converts a <see cref="IDictionary{TK, IEnumerable}" /> to a <see cref="ILookup{TK,TV}" />.
        /// </summary>
        public static ILookup<TK, TV> ToLookup<TK, TV>(this IDictionary<TK, IEnumerable<TV>> dictionary)
        {
            // Each element of a value sequence becomes one lookup entry, so a key with an empty
            // sequence is left out.
            return (from kv in dictionary
                    from x in kv.Value
                    select new { kv.Key, Value = x }).ToLookup(x => x.Key, x => x.Value);
        }

        public static void AddRange<TK, TV>(this IDictionary<TK, TV> one, IDictionary<TK, TV> two)
        {
            foreach (var attr in two)
            {
                // Add throws on a key already present, and entries copied before that remain.
                one.Add(attr);
            }
        }
    }
}
