/*
 * Appends an item to a copy of a list, returning the copy and leaving the original unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql
{
    public static class List
    {
        public static List<T> With<T>(this List<T> list, T item)
        {
            var newList = list.ToList();
            newList.Add(item);

            return newList;
        }
    }
}
