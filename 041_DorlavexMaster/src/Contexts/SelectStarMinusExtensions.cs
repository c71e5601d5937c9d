using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Master.Contexts
{
    public static class SelectStarMinusExtensions
    {
        /// <summary>
        /// Builds "SELECT [ID], [Name], ..., [Schedule] AS [ScheduleJSON] FROM [schema].[table]" over the
        /// public settable scalar properties of T. The excluded names are left out: an excluded scalar
        /// property is selected as NULL, so the rows still fill every member of T (EF's SqlQuery needs
        /// a column for each), and navigation properties are never selected. columnAliases maps a
        /// table column to the property it fills, e.g. "Schedule" -> "ScheduleJSON".
        /// </summary>
        public static string SelectStarMinus<T>(this IEnumerable<string> exclusions, IDictionary<string, string> columnAliases, string schema, string table)
        {
            var excluded = new HashSet<string>(exclusions, StringComparer.OrdinalIgnoreCase);
            var columnByProperty = columnAliases.ToDictionary(alias => alias.Value, alias => alias.Key, StringComparer.OrdinalIgnoreCase);

            var columns = typeof(T).GetProperties()
                .Where(property => property.CanWrite && property.GetSetMethod() != null && IsScalar(property.PropertyType))
                .Select(property =>
                {
                    var name = property.Name.QuoteIdentifier();
                    if (excluded.Contains(property.Name))
                        return $"NULL AS {name}";

                    return columnByProperty.TryGetValue(property.Name, out var column)
                        ? $"{column.QuoteIdentifier()} AS {name}"
                        : name;
                });

            return $"SELECT {string.Join(", ", columns)} FROM {schema.QuoteIdentifier()}.{table.QuoteIdentifier()}";
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;

            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                || type == typeof(Guid) || type == typeof(byte[]);
        }
    }
}
