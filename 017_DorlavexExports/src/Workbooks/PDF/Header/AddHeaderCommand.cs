/*
 * Carries the workbook and the three texts that AddHeader formats into page headers.
 */
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Header
{
	public class AddHeaderCommand
	{
		public string SubTitle { get; set; }

		public string Title { get; set; }

		public string TopRight { get; set; }

		public IWorkbook Workbook { get; set; }
	}
}
