/*
 * Renders a SQL in-list filter on a single column.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class ColumnFilteringPredicate<T> : Predicate where T : struct
    {
        public ColumnFilteringPredicate(Column column, IEnumerable<T> values)
            : base(PredicateType.In)
        {
            Column = column;
            Values = values;
        }

        public Column Column { get; }

        public IEnumerable<T> Values { get; }

        /// <summary>
        /// Values are joined with commas and no spaces, so values 1, 2 and 3 give the column text
        /// followed by in (1,2,3).
        /// </summary>
        public override string ToString() => $"{Column} {PredicateTypeAsSqlText} ({string.Join(",", Values)})";
    }
}
