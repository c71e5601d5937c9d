/*
 * Reshapes query result tables whose level columns are named "1", "2", … and finally "Code", one
 * per query dimension. GetGroupedDataTable drops leading levels: it builds the reduced schema with
 * GetGroupedDataTableStructure, groups rows by the remaining level values through a RowKey
 * selector and writes one summed row per group via AddDataRow. MergeDataTables folds a second
 * table into a first by the same key type, adding measure values on matching keys. The remaining
 * helpers map dimension levels to column names and encode or decode row keys, so one level list
 * drives selector and decoder alike.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.QueryModels;
using static Dorlavex.Query.Finance.Utilities.QueryXmlUtils;

#nullable enable
namespace Dorlavex.Query.Finance.QueryProcessing
{
    public static class Utilities
    {
        /// <summary>
        /// Splits the table's columns into three groups. Level columns follow the dimension count,
        /// measures are the query column headers, and properties are every other column. The level
        /// and measure names come from the query, not from the table.
        /// </summary>
        public static (
            ICollection<string> DimensionNames,
            ICollection<string> PropertyNames,
            ICollection<string> ValueNames) GetDataTableInfo(QueryXml query, DataTable dataTable)
        {
            var columnNames = dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
            var levelColumnNames = GetLevelColumnNames(query.GetDimensions().Count);
            var columnHeaders = query.Columns.Select(c => c.Header).ToArray();
            var propertyColumnNames =
                columnNames.Except(levelColumnNames).Except(columnHeaders).ToArray();

            return (levelColumnNames, propertyColumnNames, columnHeaders);
        }

        public record LevelColumnName(string Level, string ColumnName);

        public record LevelValue(string Level, string Value);

        /// <summary>
        /// One output row, whose parts AddDataRow writes in order: levels, then properties, then
        /// measures. The two-argument constructor leaves properties empty.
        /// </summary>
        public record RowData(
            IEnumerable<ColumnValueLevel> Levels,
            IEnumerable<ColumnValueProperty> Properties,
            IEnumerable<ColumnValueMeasure> Measures)
        {
            public RowData(
                IEnumerable<ColumnValueLevel> levels,
                IEnumerable<ColumnValueMeasure> measures)
                : this(levels, Enumerable.Empty<ColumnValueProperty>(), measures)
            {
            }
        }

        public record ColumnValueLevel(string ColumnName, string Value);

        public record ColumnValueProperty(string ColumnName, object Value);

        public record ColumnValueMeasure(string ColumnName, double Value);

        /// <summary>
        /// A row key is an ordered list of cell strings that compares by value, so it can serve as
        /// a dictionary or grouping key.
        /// </summary>
        public class RowKey : List<string>, IEquatable<RowKey>
        {
            public RowKey(IEnumerable<string> values)
            : base(values)
            {
            }

            public bool Equals(RowKey? other)
            {
                // A null other gives a null count, which never equals Count, so null compares
                // unequal.
                if (this.Count != other?.Count)
                {
                    return false;
                }

                for (var i = 0; i < Count; i++)
                {
                    if (this[i] != other[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            public override bool Equals(object? obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                return obj.GetType() == this.GetType() && this.Equals((RowKey)obj);
            }

            public override int GetHashCode()
            {
                // Combines every element in order, so keys that are equal by value hash alike and
                // keys in a different order usually differ.
                var hashCode = default(System.HashCode);
                for (var i = 0; i < Count; i++)
                {
                    hashCode.Add(this[i]);
                }

                return hashCode.ToHashCode();
            }

            /// <summary>
            /// The static object.Equals handles null and same-reference cases before calling the
            /// override.
            /// </summary>
            public static bool operator ==(RowKey? left, RowKey? right) => Equals(left, right);

            public static bool operator !=(RowKey? left, RowKey? right) => !Equals(left, right);
        }

        public static DataTable GetGroupedDataTable(
            QueryXml sourceQueryXml,
            DataTable sourceDataTable,
            int prependedLevelsToRemove)
        {

            // With nothing to remove, the result is an independent copy, or an empty clone when
            // there are no rows.
            if (prependedLevelsToRemove == 0)
            {
                return sourceDataTable.AsEnumerable().Any() ? sourceDataTable.Copy() : sourceDataTable.Clone();
            }

            var (sourceLevelColumnNames, sourcePropertyColumnNames, sourceMeasureColumnNames) =
                GetDataTableInfo(sourceQueryXml, sourceDataTable);

            var dataTable = GetGroupedDataTableStructure(sourceQueryXml, sourceDataTable, prependedLevelsToRemove);

            if (!sourceDataTable.AsEnumerable().Any())
            {
                return dataTable;
            }

            // For 3 dimensions with 1 removed, the source keys come from "2" and "Code" and are
            // written to the target columns "1" and "Code".
            var targetLevelColumns =
                GetLevelColumnNames(sourceLevelColumnNames.Count - prependedLevelsToRemove).ToArray();
            var keySelector = MakeRowKeySelector(
                sourceLevelColumnNames.Skip(prependedLevelsToRemove).ToArray());


            var rows = sourceDataTable.AsEnumerable().GroupBy(
                keySelector,
                (key, g) =>
                {
                    // The group is materialised because the measure sums enumerate it once per
                    // measure column.
                    var group = g.ToArray();
                    var first = group.First();
                    return new RowData(
                        Levels: targetLevelColumns.Zip(
                            key,
                            (columnName, value) => new ColumnValueLevel(columnName, value)),
                        Properties: sourcePropertyColumnNames.Select(columnName => new ColumnValueProperty(columnName, first[columnName])),
                        Measures: sourceMeasureColumnNames.Select(columnName => new ColumnValueMeasure(columnName, group.Sum(row => row.Field<double>(columnName)))));
                });

            foreach (var rowData in rows)
            {
                AddDataRow(dataTable, rowData);
            }

            return dataTable;
        }

        public static DataTable GetGroupedDataTableStructure(
            QueryXml sourceQueryXml,
            DataTable sourceDataTable,
            int prependedLevelsToRemove)
        {
            var dataTable = sourceDataTable.Clone();

            if (prependedLevelsToRemove == 0)
            {
                return dataTable;
            }

            // Source levels "1","2","3","Code" with 1 removed give targets "1","2","Code", and
            // renames 2→1, 3→2, Code→Code.
            var sourceLevels = GetLevelColumnNames(sourceQueryXml.GetDimensions().Count);
            var targetLevels = GetLevelColumnNames(sourceLevels.Count - prependedLevelsToRemove);
            var removeKeys = sourceLevels.Take(prependedLevelsToRemove);
            var rename = sourceLevels.Skip(prependedLevelsToRemove).Zip(targetLevels, (r, t) => (r, t));

            // Removal must come first. Renaming "2" to "1" while column "1" still exists would
            // clash with a duplicate column name.
            foreach (var remove in removeKeys)
            {
                var removedColumn = dataTable.Columns[remove];
                if (removedColumn != null)
                {
                    dataTable.Columns.Remove(removedColumn);
                }
            }

            // Renames run in ascending order, so each target name has just been freed by the
            // rename or removal before it.
            foreach (var (old, @new) in rename)
            {
                var column = dataTable.Columns[old];
                if (column != null)
                {
                    column.ColumnName = @new;
                }
            }

            return dataTable;
        }

        public static void MergeDataTables(
            DataTable dataTable,
            IEnumerable<string> levelColumnNames,
            ICollection<string> valueColumnNames,
            DataTable other)
        {
            var keySelector = MakeRowKeySelector(levelColumnNames);
            // ToDictionary throws on a duplicate key, so rows in dataTable must already be unique
            // across the level columns.
            var existingKeys = dataTable.AsEnumerable().AsParallel().ToDictionary(keySelector);

            foreach (var otherRow in other.AsEnumerable())
            {
                var key = keySelector(otherRow);

                if (existingKeys.TryGetValue(key, out var row))
                {
                    foreach (var valueColumnName in valueColumnNames)
                    {
                        row[valueColumnName] = row.Field<double>(valueColumnName) + otherRow.Field<double>(valueColumnName);
                    }
                }
                else
                {
                    dataTable.ImportRow(otherRow);
                    // The imported row goes at the end of the table. Registering it lets later
                    // rows of other with the same key add onto it instead of being imported again.
                    existingKeys.Add(key, dataTable.Rows[dataTable.Rows.Count - 1]);
                }
            }
        }

        public static DataRow AddDataRow(DataTable dataTable, RowData rowData)
        {
            var row = dataTable.NewRow();
            // The row is attached before its cells are set, so it is part of the table even if a
            // later assignment throws.
            dataTable.Rows.Add(row);

            foreach (var (columnName, value) in rowData.Levels)
            {
                // A level whose column is missing gives a null type and is skipped, as is any
                // column typed other than string or double.
                var columnType = dataTable.Columns[columnName]?.DataType;

                if (columnType == typeof(string))
                {
                    row[columnName] = value;
                }

                // Empty or unparsable text leaves a double level cell at its default.
                if (columnType == typeof(double) && !string.IsNullOrEmpty(value) && double.TryParse(value, out var valueAsDouble))
                {
                    row[columnName] = valueAsDouble;
                }
            }

            foreach (var (columnName, value) in rowData.Properties ?? Enumerable.Empty<ColumnValueProperty>())
            {
                row[columnName] = value;
            }

            foreach (var (columnName, value) in rowData.Measures ?? Enumerable.Empty<ColumnValueMeasure>())
            {
                // Measures add onto the cell, with a null or empty cell counted as 0. A measure
                // listed twice for one column is therefore summed.
                row[columnName] = row.Field<double?>(columnName).GetValueOrDefault() + value;
            }

            return row;
        }

        /// <summary>
        /// The last level is always "Code". For example, 3 gives "1","2","Code", 1 gives just
        /// "Code", and 0 or less gives an empty list.
        /// </summary>
        public static IList<string> GetLevelColumnNames(int levels) =>
            levels <= 0
                ? Array.Empty<string>()
                : Enumerable.Range(1, levels - 1).Select(x => x.ToString()).Concat(new[] { "Code" }).ToArray();

        /// <summary>
        /// Pairs each level with its positional column name, so levels A, B, C map to "1", "2" and
        /// "Code".
        /// </summary>
        public static IList<LevelColumnName> GetLevelWithColumnNames(IList<string> levels)
        {
            return levels
                .Zip(GetLevelColumnNames(levels.Count), (level, columnName) => new LevelColumnName(level, columnName))
                .ToArray();
        }

        public static IList<LevelColumnName> GetLevelWithColumnNames(QueryXml queryXml) =>
            GetLevelWithColumnNames(queryXml.GetDimensions());

        /// <summary>
        /// Gives column names in the order of the requested levels. Levels with no mapping are
        /// dropped.
        /// </summary>
        public static IEnumerable<string> GetColumnNames(
            IEnumerable<LevelColumnName> levelColumnNames,
            IEnumerable<string> levels) =>
            from l in levels
                join t in levelColumnNames on l equals t.Level
                select t.ColumnName;

        /// <summary>
        /// Output follows the order of levelColumnNames. Values whose level has no column are
        /// dropped.
        /// </summary>
        public static IEnumerable<ColumnValueLevel> GetLevelColumnNameValues(
            IEnumerable<LevelColumnName> levelColumnNames,
            IEnumerable<LevelValue> levelValues) =>
            from c in levelColumnNames
            join v in levelValues on c.Level equals v.Level
            select new ColumnValueLevel(c.ColumnName, v.Value);

        /// <summary>
        /// Each cell is turned into text with ToString, so a DBNull cell becomes an empty string.
        /// </summary>
        public static Func<DataRow, RowKey> MakeRowKeySelector(IEnumerable<string> columnNames) =>
            row => new RowKey(columnNames.Select(n => row[n].ToString()));

        public static Func<RowKey, IEnumerable<LevelValue>>
            MakeRowKeyDecoder(IEnumerable<LevelColumnName> keyLevelColumnNames) =>
            key => keyLevelColumnNames.Zip(key, (t, v) => new LevelValue(t.Level, v));

        /// <summary>
        /// Selector and decoder are built from the same list, so the decoder matches each key
        /// element to the level whose column produced it.
        /// </summary>
        public static (
            Func<DataRow, RowKey> RowToKey,
            Func<RowKey, IEnumerable<LevelValue>> KeyDecoder) MakeRowKeySelectorAndDecoder(
            ICollection<LevelColumnName> levelColumnNames) =>
            (
            MakeRowKeySelector(levelColumnNames.Select(t => t.ColumnName)),
            MakeRowKeyDecoder(levelColumnNames));
    }
}
