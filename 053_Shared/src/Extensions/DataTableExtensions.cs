using System;
using System.Collections.Generic;
using System.Data;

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
