/*
 * Carries the worksheet and the position and number of header rows to repeat.
 */
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class SetRepeatingRowsCommand
	{
		public int FirstHeaderRowIndex { get; set; }

		public int HeaderRowCount { get; set; }

		public IWorksheet WorkSheet { get; set; }
	}
}
