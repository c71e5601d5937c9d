/*
 * Walks a DataSet's level tables depth-first and yields each data row with its level and whether
 * it has children, turning nested query results into one ordered sequence. The public constructor
 * starts at the table named after level One. Each yielded row is followed at once by all its
 * descendants, which a nested instance for the next level produces from that row's child rows. For
 * finance queries, each level's rows go through CustomSort before they are walked. Enumeration is
 * lazy, and every new enumeration sorts again.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements;
    using Dorlavex.QueryModels;
    using Shared;

    class FlattenedNestedRows : IEnumerable<(DataRow DataRow, int CurrentLevel, bool HasChildRows)>
    {
        StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies FsDeps { get; }

        IDictionary<int, string> CustomSortOrders { get; }

        QueryXml QueryXml { get; }

        int Level { get; }

        IEnumerable<DataRow> EnumerableDataRows { get; }

        public FlattenedNestedRows(StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies fsDeps, IDictionary<int, string> customSortOrders, QueryXml queryXml, DataSet dataSet)
            : this(fsDeps, customSortOrders, queryXml, QueryResultConstants.FieldLevel.One, dataSet.Tables[QueryResultConstants.FieldLevel.One.ToString()].AsEnumerable())
        { }

        FlattenedNestedRows(StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies fsDeps, IDictionary<int, string> customSortOrders, QueryXml queryXml, int level, IEnumerable<DataRow> dataRows)
        {
            FsDeps = fsDeps;
            CustomSortOrders = customSortOrders;
            QueryXml = queryXml;
            Level = level;
            EnumerableDataRows = dataRows;
        }

        int NextLevel => Level + 1;

        public IEnumerator<(DataRow DataRow, int CurrentLevel, bool HasChildRows)> GetEnumerator()
        {
            // Sorting is done per level and per parent, so children are ordered only among their
            // own siblings.
            var customSortProcessedDataRows = QueryXml.IsFinance()
                ? CustomSort.Process(FsDeps, CustomSortOrders, QueryXml, Level, EnumerableDataRows)
                : EnumerableDataRows;

            foreach (var dataRow in customSortProcessedDataRows)
            {
                // The relation is looked up by a name built from the level pair; for example,
                // level 1 gives "1-2".
                var childRows = dataRow.GetChildRows($"{Level}-{NextLevel}");

                // The parent is yielded before its children, and HasChildRows is true when the
                // relation returned at least one row.
                yield return (dataRow, Level, hasChildRows: childRows.Any());

                // A nested instance for the next level handles the children, so nesting depth
                // follows the data; the using block disposes the inner enumerator even when the
                // consumer stops early.
                using (var childRowsEnumerator = new FlattenedNestedRows(FsDeps, CustomSortOrders, QueryXml, NextLevel, childRows).GetEnumerator())
                {
                    while (childRowsEnumerator.MoveNext())
                    {
                        yield return childRowsEnumerator.Current;
                    }
                }
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
