using Dorlavex.Models.ProcessedQueryResult;
using Syncfusion.XlsIO;
using System.Collections.Generic;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	/// <summary>
	/// Carries the worksheet and the layout facts that AddColumnGroupGapColumns needs to decide
	/// where gap columns go.
	/// </summary>
	internal class AddColumnGroupGapColumnsCommand
	{
		public IWorksheet CurrentSheet { get; set; }

		public bool HasColumnGroups { get; set; }

		public bool HasMatrix { get; set; }

		public IList<IColumn> Columns { get; set; }
	}
}
