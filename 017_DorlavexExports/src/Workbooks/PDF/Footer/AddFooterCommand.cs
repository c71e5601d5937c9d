/*
 * Carries the workbook to stamp and the user name and date that the footer shows.
 */
using Syncfusion.XlsIO;
using System;

namespace Dorlavex.Exports.Workbooks.PDF.Footer
{
	public class AddFooterCommand
	{
		public IWorkbook Workbook { get; set; }

		public string UserDisplayName { get; set; }

		public DateTime DatePrinted { get; set; }
	}
}
