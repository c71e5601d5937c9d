/*
 * Loads a sync item as a DataTable of accounts and reshapes it into a TableResult keyed on
 * AccountId. Columns fall into three kinds: AccountId and Mapping, property columns whose names
 * start with "~~", and every other column, which is treated as a dimension. Handle strips property
 * columns that duplicate a dimension column, drops columns named in the query's irrelevant list
 * and sets display captions. It then converts the table and reorders it so that Mapping is
 * followed by the dimension columns at the end. The table is changed in place before conversion,
 * so each step sees the columns left by the one before.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class ReadAccountsFromSyncItemAsTableResult : IQueryHandler<ReadAccountsFromSyncItemAsTableResultQuery, TableResult>
    {
        public ReadAccountsFromSyncItemAsTableResult(IItemContext itemContext)
        {
            ItemContext = itemContext;
        }

        private IItemContext ItemContext { get; }

        public TableResult Handle(ReadAccountsFromSyncItemAsTableResultQuery query)
        {
            var dataTable = ItemContext.GetAsDataTable(query.ItemID);

            // This runs before the irrelevant-dimension removal. So a dimension column that is
            // removed next still causes its prefixed property twin to be dropped here.
            RemovePropertyColumnsThatAreDimensions(dataTable);
            // Names are compared exactly, so the caller's list must use the same form as the
            // column names.
            RemoveColumnsThatAreIrrevelantDimensions(dataTable, query.IrrelevantDimensions);

            AddColumnCaptions(dataTable.Columns);

            var result = TableResult.FromDataTable(dataTable, new TableRequest(), "AccountId");
            // Order matters here: Mapping goes to the end first, then each dimension column is
            // appended after it in its current relative order. For example, AccountId, Region,
            // ~~Owner, Mapping becomes AccountId, ~~Owner, Mapping, Region.
            MoveMappingColumnToLast(result);
            MoveDimensionColumnLast(result);

            return result;
        }

        private static ISet<string> GetDimensionColumnsThatAreFromDifferentStatements(DataTable dataTable, IEnumerable<string> irrelevantDimensions)
        {
            var irrelevantColumnNames = new HashSet<string>();

            foreach (var column in dataTable.Columns.Cast<DataColumn>())
            {
                if (irrelevantDimensions.Contains(column.ColumnName))
                {
                    irrelevantColumnNames.Add(column.ColumnName);
                }
            }

            return irrelevantColumnNames;
        }

        private static void RemoveColumnsThatAreIrrevelantDimensions(DataTable dataTable, IEnumerable<string> irrelevantDimensions)
        {
            // Matching names are collected first and removed afterwards, because changing a
            // DataColumnCollection while enumerating it would throw.
            var columnsToBeRemoved = GetDimensionColumnsThatAreFromDifferentStatements(dataTable, irrelevantDimensions);

            foreach (var column in columnsToBeRemoved)
            {
                dataTable.Columns.Remove(column);
            }
        }

        /// <summary>
        /// Marks the two fixed columns that are neither properties nor dimensions.
        /// </summary>
        private static readonly IReadOnlyCollection<string> NON_DIMENSION_COLUMNS = new HashSet<string> { "AccountId", "Mapping" };

        private void AddColumnCaptions(DataColumnCollection columns)
        {
            foreach (var column in columns.Cast<DataColumn>())
            {
                if (IsColumnAProperty(column))
                {
                    // Strips the "~~" marker for display, so ~~Owner is captioned Owner.
                    column.Caption = column.ColumnName.Substring("~~".Length);
                }
                if (column.ColumnName == "AccountId")
                {
                    column.Caption = "Account Code";
                }
            }
        }

        private ISet<string> GetDimensionColumnNamesWithPropertyPrefix(DataTable dataTable)
        {
            var list = new HashSet<string>();

            foreach (DataColumn column in dataTable.Columns)
            {
                if (IsColumnAProperty(column) || NON_DIMENSION_COLUMNS.Contains(column.ColumnName))
                    continue;

                // Each dimension column name is turned into the prefixed name its property twin
                // would carry.
                var propertyColumnName = AccountMappingPrefixHelper.PrefixedColumnName(column.ColumnName);
                list.Add(propertyColumnName);
            }

            return list;
        }

        private bool IsColumnAProperty(DataColumn column)
        {
            return IsColumnAProperty(column.ColumnName);
        }

        private bool IsColumnAProperty(string columnName)
        {
            return columnName.StartsWith("~~");
        }

        private void MoveDimensionColumnLast(TableResult tableResult)
        {
            var dimensionColumns = tableResult.Columns
                .Where(c => !NON_DIMENSION_COLUMNS.Contains(c.Name) && !IsColumnAProperty(c.Name));

            if (dimensionColumns.Any())
            {
                // The query is materialized first because it reads Columns, which the loop
                // changes.
                foreach (var column in dimensionColumns.ToList())
                {
                    tableResult.Columns.Remove(column);
                    tableResult.Columns.Add(column);
                }
            }
        }

        private void MoveMappingColumnToLast(TableResult tableResult)
        {
            // Single throws if the table has no Mapping column or more than one.
            var mappingColumn = tableResult.Columns
                .Single(c => c.Name == "Mapping");

            tableResult.Columns.Remove(mappingColumn);
            tableResult.Columns.Add(mappingColumn);
        }

        private void RemovePropertyColumnsThatAreDimensions(DataTable dataTable)
        {
            var propertyColumnNames = GetDimensionColumnNamesWithPropertyPrefix(dataTable);

            var propertyColumnsToRemove = new List<string>();
            foreach (var column in dataTable.Columns.Cast<DataColumn>())
            {
                var columnName = column.ColumnName;
                if (propertyColumnNames.Contains(columnName))
                {
                    propertyColumnsToRemove.Add(columnName);
                }
            }

            foreach (var column in propertyColumnsToRemove)
            {
                dataTable.Columns.Remove(column);
            }
        }
    }

    public class ReadAccountsFromSyncItemAsTableResultQuery : IQuery<TableResult>
    {
        public IEnumerable<string> IrrelevantDimensions { get; set; }
        public int ItemID { get; set; }
    }
}
