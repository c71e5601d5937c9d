/*
 * Holds a preview's name and full result table, and serves pages of that table as TableResult.
 */
using System;
using System.Data;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;

namespace Dorlavex.Master.Handlers.SqlPreview
{
	[Serializable]
	public class SqlPreviewView
	{
		public string ViewName { get; set; }
		public DataTable FullResults;

		public TableResult GetPage(int skip, int take)
		{
			var request = new TableRequest
			{
				skip = skip,
				take = take
			};

			// The first column's name is passed to FromDataTable, so FullResults must have at
			// least one column. Skip and take go into the request unchanged.
			return TableResult.FromDataTable(FullResults, request, FullResults.Columns[0].ColumnName.ToString());
		}
	}
}
