/*
 * Holds a finished workbook and produces its bytes. XLSX saves the workbook directly. Any other
 * type goes through the Excel-to-PDF converter and is saved as a PDF. The owning Excel application
 * is disposed once the output has been written.
 */
using Dorlavex.Exports.SyncFusion;
using Syncfusion.XlsIO;
using Syncfusion.ExcelToPdfConverter;
using System.IO;
using Syncfusion.Pdf;

namespace Dorlavex.Exports.Workbooks
{
	internal class WorkbookExportResult : IExportResult
	{
		internal WorkbookExportResult(ExcelApplication application, IWorkbook workbook, WorkbookExportFileType fileType)
		{
			this.Application = application;
			this.Workbook = workbook;
			this.FileType = fileType;
		}

		private ExcelApplication Application { get; }

		private WorkbookExportFileType FileType { get; }

		private IWorkbook Workbook { get; }

		public byte[] GetOutput()
		{
			MemoryStream stream = new MemoryStream();

			if (FileType == WorkbookExportFileType.XLSX)
			{
				Workbook.SaveAs(stream);
			}
			else
			{
				ExcelToPdfConverter pdfConverter = new ExcelToPdfConverter(Workbook);

				PdfDocument pdfDocument = pdfConverter.Convert();

				pdfDocument.Save(stream);
			}

			// ToArray copies the buffer, so the returned bytes stay valid after the application is
			// disposed.
			Application.Dispose();

			return stream.ToArray();
		}
	}
}
