using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Shared.Helpers
{
    /// <summary>
    /// Grid rows as columns and one value array per row, with the row count before paging.
    /// </summary>
    public class GridResponse
    {
        /// <summary>
        /// How <see cref="FromDataTable"/> builds the response beyond sorting and paging.
        /// </summary>
        public class GridResponseDataTableOptions
        {
            /// <summary>
            /// Adds SumHeaderRow: the sum of each numeric column over every row of the table, not
            /// only the page.
            /// </summary>
            public bool AddSumHeaderRow { get; set; }

            /// <summary>
            /// Numeric columns left empty in the sum row (IDs, rates...).
            /// </summary>
            public List<string> ColumnsToNotTally { get; set; }
        }

        public class GridResponseColumn
        {
            public string Name { get; set; }

            /// <summary>
            /// The .NET type name of the column's values, e.g. "Decimal".
            /// </summary>
            public string Type { get; set; }

            /// <summary>
            /// A display format such as "#,0.00"; null for none.
            /// </summary>
            public string Format { get; set; }
        }

        public List<GridResponseColumn> Columns { get; set; } = new List<GridResponseColumn>();
        public List<object[]> Rows { get; set; } = new List<object[]>();

        /// <summary>
        /// Null unless the sum row was asked for.
        /// </summary>
        public object[] SumHeaderRow { get; set; }

        public int TotalRows { get; set; }

        /// <summary>
        /// With a request, the table is sorted and paged here (a sort column the table lacks is
        /// ignored; Skip or Take of 0 leaves that step out) and narrowed to the requested columns
        /// that exist. Without one the table is taken as the page already chosen. TotalRows is
        /// totalRows when above 0, else the table's row count. DBNull becomes null.
        /// </summary>
        public static GridResponse FromDataTable(DataTable dataTable, GridRequest request = null, int totalRows = 0, GridResponseDataTableOptions options = null)
        {
            var columns = dataTable.Columns.Cast<DataColumn>().ToList();
            if (request?.Columns != null && request.Columns.Count > 0)
            {
                var requested = request.Columns
                    .Select(name => columns.FirstOrDefault(c => string.Equals(c.ColumnName, name, StringComparison.OrdinalIgnoreCase)))
                    .Where(c => c != null)
                    .ToList();
                if (requested.Count > 0) columns = requested;
            }

            var allRows = dataTable.Rows.Cast<DataRow>().ToList();
            IEnumerable<DataRow> rows = allRows;
            if (request != null)
            {
                var sortColumn = string.IsNullOrWhiteSpace(request.SortColumn) ? null : dataTable.Columns[request.SortColumn];
                if (sortColumn != null)
                {
                    rows = request.SortDescending
                        ? rows.OrderByDescending(r => ValueOf(r, sortColumn))
                        : rows.OrderBy(r => ValueOf(r, sortColumn));
                }

                if (request.Skip > 0) rows = rows.Skip(request.Skip);
                if (request.Take > 0) rows = rows.Take(request.Take);
            }

            var response = new GridResponse
            {
                Columns = columns.Select(c => new GridResponseColumn { Name = c.ColumnName, Type = c.DataType.Name }).ToList(),
                Rows = rows.Select(r => columns.Select(c => ValueOf(r, c)).ToArray()).ToList(),
                TotalRows = totalRows > 0 ? totalRows : allRows.Count
            };

            if (options?.AddSumHeaderRow == true)
            {
                response.SumHeaderRow = columns
                    .Select(c => IsNumeric(c.DataType) && options.ColumnsToNotTally?.Contains(c.ColumnName) != true
                        ? (object)allRows.Sum(r => ValueOf(r, c) == null ? 0m : Convert.ToDecimal(r[c]))
                        : null)
                    .ToArray();
            }

            return response;
        }

        private static object ValueOf(DataRow row, DataColumn column)
        {
            var value = row[column];
            return value == DBNull.Value ? null : value;
        }

        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
