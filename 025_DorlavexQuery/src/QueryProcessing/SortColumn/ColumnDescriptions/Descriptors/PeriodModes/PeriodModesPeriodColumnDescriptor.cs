/*
 * Describes one block of columns per period in the query's defined period. Describe resolves the
 * current start and end periods from the defined period, the current date and the database period
 * types. It then lists the period indexes between them and, for each index, asks the injected
 * strategy for every measure's columns. Output is therefore ordered by period first and measure
 * second. The strategy alone decides which column kinds each measure gets.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.PeriodModes
{
    using System;
    using System.Collections.Generic;
    using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
    using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
    using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;
    using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

    public class PeriodModesPeriodColumnDescriptor : IColumnDescriptor
    {
        internal IPeriodColumnsCreationStrategy PeriodColumnsCreationStrategy { get; }

        public PeriodModesPeriodColumnDescriptor(IPeriodColumnsCreationStrategy periodColumnsCreationStrategy)
        {
            PeriodColumnsCreationStrategy = periodColumnsCreationStrategy;
        }

        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            var handler = new DetermineCurrentPeriodStartAndEnd();

            var query2 = new DeterminePeriodStartAndEndQuery
            {
                QueryPeriod = query.DefinedPeriod,
                CurrentDate = query.CurrentDate,
                DatabasePeriodTypes = query.DatabaseMetadata.PeriodTypes,
            };

            var periodRange = handler.Handle(query2);

            // The defined period's IsReversed flag is passed through, so the order of this list,
            // and with it each period's offset, comes from that helper.
            var results = BuilderHelpers.GenerateListOfPeriodIndexes(periodRange.Start.Id, periodRange.End.Id, query.DefinedPeriod.IsReversed);

            var columns = new List<ColumnDescription>();

            var helper = new MetadataLookupHelper(query.DatabaseMetadata);

            foreach (var result in results)
            {
                // Offset is the index's position in this list as found by IndexOf; for example, a
                // list 12, 11, 10 gives offsets 0, 1, 2.
                var offset = results.IndexOf(result);
                var placeholder = BuilderHelpers.GetMomentName(helper.GetMoment(query.DefinedPeriod.PeriodTypeID, result));

                var periodDescription = new PeriodDescription
                {
                    Offset = offset,
                    Placeholder = placeholder,
                    PeriodTypeId = query.DefinedPeriod.PeriodTypeID
                };

                foreach (var measure in query.GetMeasuresToDescribe())
                {
                    columns.AddRange(PeriodColumnsCreationStrategy.CreatePeriodColumns(measure, query, periodDescription));
                }
            }

            return columns;
        }
    }
}
