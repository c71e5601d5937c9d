/*
 * Unpivots a source whose column names encode dates, producing one row per date column.
 * BudgetPivotShape splits the source's columns into date columns and ordinary ones. The query
 * keeps every ordinary column and uses CROSS APPLY over a VALUES list to emit one row per date
 * column for each source row. Each emitted row carries the parsed date as the moment, that
 * column's cell as the value, and the column's 1-based position as an index used to renumber
 * SyncRowNumber. The lens applies only when at least one date column exists, and it uses the
 * moment and value names chosen by the shape.
 */
using Dorlavex.FluentSql.Expression;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;


namespace Dorlavex.Sync.Server.ItemData
{
    public class BudgetLens : SyncItemDataLens, IBudgetLens
    {
        private const string BUDGET_INDEX_COLUMN_NAME = "BColIndex";
        /// <summary>
        /// Built on first use and then shared by every member below, so the source's columns are
        /// classified once.
        /// </summary>
        private readonly Lazy<BudgetPivotShape> _pivotShape;

        public BudgetLens(ISyncItemDataSource syncItemDataSource) : base(syncItemDataSource)
        {
            _pivotShape = new Lazy<BudgetPivotShape>(() => new BudgetPivotShape(SyncItemDataSource.IntrinsicColumns.Select(col => col.Name)));
            PreferredAlias = "__" + JsonNamingPolicy.CamelCase.ConvertName(nameof(BudgetLens));
        }

        public override bool CanApply => _pivotShape.Value.RowValues.Any();
        public override Identifier PreferredAlias { get; }
        public override string MaterialisationIdentifierFragment { get { return SyncItemDataSource.MaterialisationIdentifierFragment + "_xB"; } }
        public string MomentColumnName => _pivotShape.Value.MomentColumnName;
        public string ValueColumnName => _pivotShape.Value.ValueColumnName;

        protected override IEnumerable<Column> GetIntrinsicColumns()
        {
            return _pivotShape.Value.UnpivotedColumnNames.Select(cn => GetColumn(cn));
        }

        protected override string GetQueryTarget()
        {
            // Each date column becomes one tuple. With three date columns, the second yields (cast
            // of its date formatted as yyyy-MM-dd, [its column name], 2). The .NET formatting uses
            // the invariant culture.
            string[] rowValuesArray = _pivotShape.Value.RowValues
                .Select((rv, i) => $"(cast('{rv.RowValue.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}' as datetime), [{rv.ColumnName}], {i + 1})")
                .ToArray();
            string select = $@"SELECT {string.Join<Column>(",", GetIntrinsicColumns())}";
            string from = "FROM " + SyncItemDataSource.QueryTarget;
            // The derived table x names its three columns as moment, value and BColIndex;
            // GetColumn and the SyncRowNumber expression refer to these names.
            string crossApply = "CROSS APPLY\r\n" +
                                      "                                      (\r\n" +
                                      "                                          VALUES " + string.Join(",", rowValuesArray) + "\r\n" +
                                      "                                      ) x (" + _pivotShape.Value.MomentColumnName + ", " + _pivotShape.Value.ValueColumnName + ", " + BUDGET_INDEX_COLUMN_NAME + ")";
            return $"({select} {from} {crossApply})";
        }

        private Column GetColumn(string columnName)
        {
            if (columnName == _pivotShape.Value.MomentColumnName)
            {
                return new Column(columnName, null, "datetime", null);
            }
            if (columnName == _pivotShape.Value.ValueColumnName)
            {
                // The value column's SQL type is taken from the first date column's source column
                // only, and the other date columns are not consulted.
                var sourceColumn = SyncItemDataSource.IntrinsicColumns.First(col => col.Name == _pivotShape.Value.RowValues.First().ColumnName);
                return new Column(columnName, null, sourceColumn.SqlDataType, null);
            }
            if(columnName == "SyncRowNumber")
            {
                // Row numbers become contiguous blocks. With 12 date columns, source row 2 at
                // index 5 gives (2-1)*12+5=17, and row 2 covers 13 to 24.
                return new DerivedColumn(columnName, $"([{Dorlavex.Constants.Sync.Constants.SYNC_ROW_NUMBER_NAME}] - 1) * {_pivotShape.Value.RowValues.Count()} + {BUDGET_INDEX_COLUMN_NAME}");
            }
            // Ordinary columns pass through as the source's own column, and a name with no match
            // yields null.
            return SyncItemDataSource.IntrinsicColumns.FirstOrDefault(col => col.Name == columnName);
        }
    }
}
