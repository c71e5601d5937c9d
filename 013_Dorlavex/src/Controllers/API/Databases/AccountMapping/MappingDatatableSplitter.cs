/*
 * Splits a mapping table in which the first column is the key and each other column holds one
 * mapping. With exactly one mapping column, the input table is returned as is. Otherwise each
 * later column gets its own two-column copy, so a table with columns Key, A, B yields (Key, A) and
 * (Key, B).
 */
using Shared.CQS;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Controllers.API.Databases.AccountMapping
{
	public class MappingDatatableSplitter : IQueryHandler<MappingDatatableSplitterQuery, IEnumerable<DataTable>>
	{
		public IEnumerable<DataTable> Handle(MappingDatatableSplitterQuery query)
		{
			if (GetNumberOfMappingColumns(query.MappingTable) == 1)
			{
				return new List<DataTable> { query.MappingTable };
			}

			return SplitDataTable(query.MappingTable);
		}

		private DataTable GetDataTableForMappingColumn(DataTable dataTable, int mappingColumn)
		{
			var mappingTable = new DataTable();
			// Columns added by name only are string-typed, so copied values are converted to
			// strings.
			mappingTable.Columns.Add(dataTable.Columns[0].ColumnName);
			mappingTable.Columns.Add(dataTable.Columns[mappingColumn].ColumnName);

			foreach (var item in dataTable.AsEnumerable())
			{
				mappingTable.Rows.Add(item.ItemArray[0], item.ItemArray[mappingColumn]);
			}

			return mappingTable;
		}

		private int GetNumberOfMappingColumns(DataTable dataTable)
		{
			return dataTable.Columns.Count - 1;
		}

		private IEnumerable<DataTable> SplitDataTable(DataTable dataTable)
		{
			var mappingTables = new List<DataTable>();
			var numberOfColumns = GetNumberOfMappingColumns(dataTable);

			// A table with only the key column gives zero mapping columns and an empty list.
			for (var mappingColumnIndex = 1; mappingColumnIndex <= numberOfColumns; mappingColumnIndex++)
			{
				mappingTables.Add(GetDataTableForMappingColumn(dataTable, mappingColumnIndex));
			}
			return mappingTables;
		}
	}
}
