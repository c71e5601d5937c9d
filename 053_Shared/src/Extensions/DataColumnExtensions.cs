/*
 * Classifies a DataColumn by its DataType as date, text, number, integer or boolean, and strips a
 * '|' group prefix from its name; each member is a stateless one-line check.
 */
using System;
using System.Data;

namespace Shared.Extensions
{
    public static class DataColumnExtensions
    {
        public static bool IsTypeDateTime(this DataColumn column) => column.DataType == typeof(DateTime) || column.DataType == typeof(DateTimeOffset);

        /// <summary>
        /// A char column counts as text too.
        /// </summary>
        public static bool IsTypeText(this DataColumn column) => column.DataType == typeof(string) || column.DataType == typeof(char);

        public static bool IsTypeNumber(this DataColumn column) => column.DataType.IsNumericType();

        /// <summary>The column's name after its last '|' (the group prefix cut off), or the whole name.</summary>
        public static string TitleWithoutGroup(this DataColumn column) =>
            column.ColumnName.Substring(column.ColumnName.LastIndexOf('|') + 1);

        /// <summary>
        /// Same test as IsTypeDateTime, so a DateTimeOffset column also counts as a date.
        /// </summary>
        public static bool IsTypeDate(this DataColumn column) => column.IsTypeDateTime();

        public static bool IsTypeInteger(this DataColumn column) => column.DataType.IsIntegralNumericType();

        public static bool IsTypeBoolean(this DataColumn column) => column.DataType == typeof(bool);
    }
}
