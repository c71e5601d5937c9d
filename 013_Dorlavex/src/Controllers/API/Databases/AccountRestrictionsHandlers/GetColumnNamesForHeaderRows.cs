/*
 * Builds header labels from the first four columns of a results table, with column prefixes
 * removed, plus a final Restricted label, giving five names in all.
 */
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
	public class GetColumnNamesForHeaderRows : IQueryHandler<GetColumnNamesForHeaderRowsQuery, IEnumerable<string>>
	{
		public IEnumerable<string> Handle(GetColumnNamesForHeaderRowsQuery query)
		{
			var columnList = new List<string>();

			// The results table must have at least four columns.
			for (var headerRowIndex = 0; headerRowIndex < 4; headerRowIndex++)
			{
				var columnName = AccountMappingPrefixHelper.RemoveColumnPrefix(query.ResultsTable.Columns[headerRowIndex].ColumnName);

				// AccountId is relabelled Account Code.
				if (columnName == "AccountId")
				{
					columnName = "Account Code";
				}

				columnList.Add(columnName);
			}

			columnList.Add("Restricted");

			return columnList;
		}
	}
}
