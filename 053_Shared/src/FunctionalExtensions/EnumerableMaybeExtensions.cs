using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Shared.FunctionalExtensions
{
    public static class EnumerableMaybeExtensions
    {
        /// <summary>
        /// The one element that matches, or None when none does. More than one match throws, as
        /// Single does, since it means the lookup key is not unique.
        /// </summary>
        public static Maybe<T> SingleOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var matches = source.Where(predicate).Take(2).ToList();
            if (matches.Count > 1)
            {
                throw new InvalidOperationException("More than one element matches.");
            }

            return matches.Count == 1 ? Maybe<T>.From(matches[0]) : Maybe<T>.None;
        }
    }
}
