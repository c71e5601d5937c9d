using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Shared.Extensions
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// One entry a row, keyed by the key column's value; a DBNull value gives the value type's default.
        /// A key that repeats throws, as Dictionary.Add does.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this DataTable table, string keyColumn, string valueColumn)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (DataRow row in table.Rows)
            {
                result.Add(ConvertValue<TKey>(row[keyColumn]), ConvertValue<TValue>(row[valueColumn]));
            }
            return result;
        }

        /// <summary>
        /// The table's rows ordered by the values of one column (compared as that column's type;
        /// empty values first when ascending). The table itself is left as it is.
        /// </summary>
        public static IEnumerable<DataRow> Sorted(this DataTable table, int columnIndex, bool descending)
        {
            var rows = table.Rows.Cast<DataRow>();
            return (descending
                    ? rows.OrderByDescending(row => row[columnIndex], EmptyFirstComparer.Instance)
                    : rows.OrderBy(row => row[columnIndex], EmptyFirstComparer.Instance))
                .ToList();
        }

        /// <summary>Compares a column's values: DBNull before any value, values by their own comparison.</summary>
        private sealed class EmptyFirstComparer : IComparer<object>
        {
            public static readonly EmptyFirstComparer Instance = new EmptyFirstComparer();

            public int Compare(object x, object y)
            {
                var xEmpty = x == null || x == DBNull.Value;
                var yEmpty = y == null || y == DBNull.Value;
                if (xEmpty || yEmpty)
                    return xEmpty.CompareTo(yEmpty) * -1;
                return Comparer<object>.Default.Compare(x, y);
            }
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null || value == DBNull.Value)
                return default(T);
            if (value is T typed)
                return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, target);
        }
    }
}
