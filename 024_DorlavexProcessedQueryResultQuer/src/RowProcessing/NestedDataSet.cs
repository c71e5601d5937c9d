/*
 * Builds a DataSet from per-level DataTables and adds a DataRelation from each level's table to
 * the next, so rows of one level can be navigated to their child rows. The constructor converts
 * every table's Code column to string at once, which changes the tables passed in. The DataSet
 * itself is built the first time Value is read and reused after that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    internal class NestedDataSet
    {
        public NestedDataSet(IEnumerable<KeyValuePair<int, DataTable>> levelToDataTableMapping)
        {
            LevelToDataTableMapping = ConvertAllCodeColumnsToString(levelToDataTableMapping);
            LazyResultDataSet = new Lazy<DataSet>(CreateResult);
        }

        /// <summary>
        /// Build runs for every builder during construction, because ConvertAllCodeColumnsToString
        /// enumerates the sequence straight away.
        /// </summary>
        public NestedDataSet(IDictionary<int, QueryResultViewBuilder> levelToViewBuilder)
            : this(levelToViewBuilder.Select(kv => new KeyValuePair<int, DataTable>(kv.Key, kv.Value.Build())))
        {
        }

        /// <summary>
        /// The first read builds the DataSet; later reads return the same instance.
        /// </summary>
        public DataSet Value => LazyResultDataSet.Value;

        private Lazy<DataSet> LazyResultDataSet { get; }

        private IEnumerable<KeyValuePair<int, DataTable>> LevelToDataTableMapping { get; }

        // CLASSIFICOATION CODES OF ALL COLUMNS MUST BE OF TYPE 'STRING'. OTHERWISE THE RESULT BECOMES TOO BIG TO FIT INTO CACHE.
        private static IEnumerable<KeyValuePair<int, DataTable>> ConvertAllCodeColumnsToString(IEnumerable<KeyValuePair<int, DataTable>> datatables)
        {
            var resultList = new List<KeyValuePair<int, DataTable>>();
            foreach (var levelToDatatable in datatables)
            {
                var dataTable = levelToDatatable.Value;
                ConvertColumnType<string>(dataTable, "Code");
                resultList.Add(new KeyValuePair<int, DataTable>(levelToDatatable.Key, dataTable));
            }

            return resultList;
        }

        /// <summary>
        /// Replaces a column with one of type T at the same position. It adds a temporary column
        /// with a "_new" suffix, copies each row's value through Convert.ChangeType, removes the
        /// original and gives the new column its name.
        /// </summary>
        private static void ConvertColumnType<T>(DataTable dataTable, string columnName)
        {
            var column = dataTable.Columns[columnName];
            // if type is already T, do nothing 
            if (column != null && column.DataType == typeof(T)) return;

            // convert to type T
            var newDC = new DataColumn(columnName + "_new", typeof(T));
            var ordinal = dataTable.Columns[columnName].Ordinal;

            dataTable.Columns.Add(newDC);
            newDC.SetOrdinal(ordinal);
            foreach (DataRow row in dataTable.Rows)
                row[newDC.ColumnName] = Convert.ChangeType(row[columnName], typeof(T));
            dataTable.Columns.Remove(columnName);
            newDC.ColumnName = columnName;
        }

        /// <summary>
        /// Tables are added in ascending level order and named by their level. On the child side,
        /// level L links through its columns "1" to "L-1". On the parent side it uses the previous
        /// table's own such columns plus that table's Code column. For level 3 the child uses
        /// "1","2" and the level-2 parent uses "1","Code".
        /// </summary>
        private DataSet CreateResult()
        {
            var dataSet = new DataSet();
            DataTable previousDataTable = null;
            List<DataColumn> previousDataColumns = null;

            foreach (var levelToDataTable in LevelToDataTableMapping.OrderBy(x => x.Key))
            {
                var level = levelToDataTable.Key;
                var currentDataTable = levelToDataTable.Value;

                // The dataset already has a reference to this DataTable assigned, we can simply return.
                if (currentDataTable.DataSet != null)
                {
                    // A DataTable can belong to only one DataSet, so adding it here would throw.
                    // The DataSet it already belongs to is returned instead.
                    return currentDataTable.DataSet;
                }

                currentDataTable.TableName = level.ToString();
                dataSet.Tables.Add(currentDataTable);

                var currentDataColumns = new List<DataColumn>();
                for (var levelIndex = 1; levelIndex < level; levelIndex++)
                {
                    currentDataColumns.Add(currentDataTable.Columns[levelIndex.ToString()]);
                }

                // Checking for parent/child relationships can fail if the levels are not consecutive, so we check for > null 
                if (previousDataTable != null)
                {
                    // The final false argument creates no constraints, so parent key values need
                    // not be unique.
                    var relationship = new DataRelation(
                        string.Format("{0}-{1}", level - 1, level),
                        previousDataColumns.ToArray(),
                        currentDataColumns.ToArray(),
                        false
                    );
                    dataSet.Relations.Add(relationship);
                }

                previousDataTable = currentDataTable;
                // Stores the current level's key columns plus its Code column as the parent
                // columns for the next table.
                previousDataColumns = new List<DataColumn>(currentDataColumns) { previousDataTable.Columns["Code"] };
            }

            return dataSet;
        }
    }
}
