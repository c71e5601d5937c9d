/*
 * Carries everything needed for one workbook export: the query and its table result, an
 * information generator, the target file type and options, row collapse settings by key, the user
 * name and print date for footers, and a cancellation token.
 */
using Dorlavex.Exports.Information;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.QueryModels;
using Shared.Threading;
using System;
using System.Collections.Generic;

namespace Dorlavex.Exports.Workbooks
{
	public class WorkbookExportRequest
	{
		public ICancellationToken CancellationToken { get; set; }

		public DateTime DatePrinted { get; set; }

		public WorkbookExportFileType FileType { get; set; }

		public WorkbookExporterOptions Options { get; set; }

		public QueryXml Query { get; set; }

		public IQueryInformationGenerator QueryInformationGenerator { get; set; }

		public ITableResult Result { get; set; }

		public string UserDisplayName { get; set; }

		public Dictionary<string, CollapseOptions> RowCollapseOptions { get; set; }
	}
}
