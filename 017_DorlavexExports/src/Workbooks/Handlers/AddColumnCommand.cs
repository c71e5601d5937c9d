/*
 * Carries the inputs for AddColumn: the column, the visible column list that fixes its position,
 * the target sheet and query, and flags for the group and subtitle header rows.
 */
using System.Collections.Generic;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.QueryModels;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class AddColumnCommand
	{
		internal IColumn Column { get; set; }
		internal IList<IColumn> VisibleColumns { get; set; }
		internal IWorksheet CurrentSheet { get; set; }
		internal WorkbookExportFileType FileType { get; set; }
		internal QueryXml QueryXml { get; set; }
		internal bool IncludeGroup { get; set; }
		internal bool IncludeSubtitle { get; set; }
	}
}
