using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Shared.Helpers
{
    /// <summary>
    /// Grid rows as column names and one value array per row, with the row count before paging.
    /// </summary>
    public class GridResponse
    {
        public List<string> Columns { get; set; } = new List<string>();
        public List<object[]> Rows { get; set; } = new List<object[]>();
        public int TotalRows { get; set; }

        /// <summary>
        /// With a request, the whole table is sorted, paged and narrowed to the requested columns
        /// here (a sort or requested column the table lacks is ignored) and TotalRows is the
        /// table's row count. Without one, the table is taken as the page already chosen, and
        /// TotalRows is totalRows when given. DBNull becomes null.
        /// </summary>
        public static GridResponse FromDataTable(DataTable dataTable, GridRequest request, int? totalRows = null)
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

            IEnumerable<DataRow> rows = dataTable.Rows.Cast<DataRow>();
            if (request != null)
            {
                var sortColumn = string.IsNullOrWhiteSpace(request.SortColumn) ? null : dataTable.Columns[request.SortColumn];
                if (sortColumn != null)
                {
                    rows = request.SortDescending
                        ? rows.OrderByDescending(r => r[sortColumn] == DBNull.Value ? null : r[sortColumn])
                        : rows.OrderBy(r => r[sortColumn] == DBNull.Value ? null : r[sortColumn]);
                }

                if (request.Skip > 0) rows = rows.Skip(request.Skip);
                if (request.Take > 0) rows = rows.Take(request.Take);
            }

            return new GridResponse
            {
                Columns = columns.Select(c => c.ColumnName).ToList(),
                Rows = rows.Select(r => columns.Select(c => r[c] == DBNull.Value ? null : r[c]).ToArray()).ToList(),
                TotalRows = totalRows ?? dataTable.Rows.Count
            };
        }
    }
}
