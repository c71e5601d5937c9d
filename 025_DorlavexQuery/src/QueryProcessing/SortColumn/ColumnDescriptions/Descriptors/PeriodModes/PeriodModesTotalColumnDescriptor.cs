/*
 * Asks the injected strategy for the total columns of each measure and flattens them into one list
 * in measure order. Unlike the per-period descriptor it resolves no period range, so the current
 * date plays no part here.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes
{
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class PeriodModesTotalColumnDescriptor : IColumnDescriptor
    {
        internal ITotalColumnsCreationStrategy TotalColumnsCreationStrategy { get; }

        public PeriodModesTotalColumnDescriptor(ITotalColumnsCreationStrategy totalColumnsCreationStrategy)
        {
            TotalColumnsCreationStrategy = totalColumnsCreationStrategy;
        }

        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            return query.GetMeasuresToDescribe()
                .SelectMany(measure => TotalColumnsCreationStrategy.CreateTotalColumns(measure, query)).ToList();
        }
    }
}
