/*
 * Describes a merge range by start and end row and column, with sheet indexes as used by the
 * worksheet indexer.
 */
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class MergeCellsCommand
	{
		public IWorksheet CurrentSheet { get; internal set; }
		public int StartRowIndex { get; internal set; }
		public int StartColumnIndex { get; internal set; }
		public int EndRowIndex { get; internal set; }
		public int EndColumnIndex { get; internal set; }
	}
}
