/*
 * Represents one aggregated output column in a generated select list, rendered into SQL text by
 * ToString. It is either a sum over a named source column or a row count that is not tied to any
 * column.
 */
using Shared.Sql;

using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class AggregateColumn : OutputColumn
    {
        /// <summary>
        /// Builds a sum over one source column. Without a title, the output keeps the source
        /// column's name, so sum(X) is aliased back to X.
        /// </summary>
        public AggregateColumn(Identifier sourceColumn, Identifier title = null)
        {
            SourceColumn = sourceColumn;
            AggregateType = AggregateType.Sum;
            Title = title ?? sourceColumn;
        }

        public AggregateColumn(AggregateType aggregateType, Identifier title)
        {
            // None has no SQL form and ToString would throw for it, so it is rejected here at
            // construction instead of later during rendering.
            if (aggregateType == AggregateType.None)
            {
                throw new ArgumentException($"Invalid {aggregateType} for a non column specific aggregation.");
            }

            AggregateType = aggregateType;
            Title = title;
        }

        public AggregateType AggregateType { get; }

        public override string ToString()
        {
            switch (AggregateType)
            {
                case AggregateType.Sum:
                    return $"sum({SourceColumn}) as {Title}";

                case AggregateType.Count:
                    return $"count(*) as {Title}";

                case AggregateType.Count_Big:
                    return $"count_big(*) as {Title}";

                default:
                    throw new NotSupportedException("Unsupported aggregate type.");
            }
        }
    }
}
