/*
 * Removes, in place, every row whose second column holds DBNull, leaving only rows that have a
 * mapping value.
 */
using Shared.CQS;
using System.Data;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases.AccountMapping
{
	public class MappingDatatableTrimmer : ICommandHandler<DataTable>
	{
		public void Handle(DataTable dataTable)
		{
			var rowsToRemove = new List<DataRow>();

			// Rows are gathered first and removed afterwards, because removing inside the index
			// loop would shift later rows and skip some of them.
			for (var rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
			{
				var value = dataTable.Rows[rowIndex].ItemArray[1];
				if (IsNullValue(value))
				{
					rowsToRemove.Add(dataTable.Rows[rowIndex]);
				}
			}
			foreach (var row in rowsToRemove)
			{
				dataTable.Rows.Remove(row);
			}
		}

		private bool IsNullValue(object value)
		{
			return value == System.DBNull.Value;
		}
	}
}
