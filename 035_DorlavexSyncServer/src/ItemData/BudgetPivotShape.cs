/*
 * Sorts a list of column names into date columns, recognised when DateColumnToRowPivot.Create
 * returns non-null, and ordinary columns, keeping input order in both. When any date column is
 * found, it also picks names for the unpivoted value and moment columns. It starts from Measure
 * and Moment and adds a numeric suffix until a name is unused, then appends both names to the
 * ordinary columns. With no date columns, both names stay null and only the original ordinary
 * names are listed.
 */
using Dorlavex.FluentSql.Expression;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Sync.Server.ItemData
{
    public class BudgetPivotShape
    {
        internal const string DEFAULT_MOMENT_COLUMN_NAME = "Moment";
        internal const string DEFAULT_VALUE_COLUMN_NAME = "Measure";
        private List<string> _unpivotedColumnNames = new List<string>();
        private List<DateColumnToRowPivot> _rowValues = new List<DateColumnToRowPivot>();

        public BudgetPivotShape(IEnumerable<string> columnNames)
        {
            foreach(string cn in columnNames)
            {
                var rowValuizedColumn = DateColumnToRowPivot.Create(cn);
                if(rowValuizedColumn == null)
                {
                    _unpivotedColumnNames.Add(cn);
                }
                else
                {
                    _rowValues.Add(rowValuizedColumn);
                }
            }
            // The value name is picked first and added at once, so the moment name is checked
            // against it and cannot reuse it.
            if(_rowValues.Any())
            {
                ValueColumnName = GetUniqueColumnName(_unpivotedColumnNames, DEFAULT_VALUE_COLUMN_NAME);
                _unpivotedColumnNames.Add(ValueColumnName);
                MomentColumnName = GetUniqueColumnName(_unpivotedColumnNames, DEFAULT_MOMENT_COLUMN_NAME);
                _unpivotedColumnNames.Add(MomentColumnName);
            }
        }

        public IEnumerable<string> UnpivotedColumnNames => _unpivotedColumnNames.AsReadOnly();
        public IEnumerable<DateColumnToRowPivot> RowValues => _rowValues.AsReadOnly();
        public string MomentColumnName { get; private set; }
        public string ValueColumnName { get; private set; }

        /// <summary>
        /// For example, with Measure and Measure1 already present, it tries Measure, Measure1 and
        /// then Measure2, and returns Measure2. Matching is exact and case-sensitive, so "measure"
        /// would not collide.
        /// </summary>
        private static string GetUniqueColumnName(List<string> columnNames, string columnName)
        {
            string newName = columnName;
            int suffix = 1;
            while (columnNames.Any(cn => cn == newName))
            {
                newName = $"{columnName}{suffix}";
                ++suffix;
            }
            return newName;
        }
    }
}
