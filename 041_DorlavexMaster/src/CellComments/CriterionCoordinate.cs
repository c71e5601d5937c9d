/*
 * Holds one cell coordinate: a column, the activity filter and the criteria that select its rows.
 * FinancialStatements builds one per criterion set and column.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models.CellComments;
using Column = Dorlavex.Master.Models.CellComments.Column;
using ColumnType = Dorlavex.Master.Models.CellComments.ColumnType;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Master.CellComments
{
    public class CriterionCoordinate
    {
        public Column Column { get; set; }
        public string ActivityFilter { get; set; }
        public IList<Criteria> Criterion { get; set; } = new List<Criteria>();
    }
}
