/*
 * Maps each workbook export file type to its file extension, its media type and the name of the
 * profile setting that governs it. Each map is a switch that throws for any value it does not
 * list, so a new enum member has to be added to all three before exports of that type will work.
 * XLSX and Excel97 share the same profile setting, while each type has its own extension and media
 * type.
 */
using System;

namespace Dorlavex.Exports.Workbooks
{
	public static class Extensions
	{
		public static string GetFileExtension(this WorkbookExportFileType fileType)
		{
			switch (fileType)
			{
				case WorkbookExportFileType.XLSX:
					return ".xlsx";
				case WorkbookExportFileType.PDF:
					return ".pdf";
				case WorkbookExportFileType.Excel97:
					return ".xls";
				default:
					throw new Exception($"No file extension mapped for export file type: '{fileType}'");
			}
		}

		public static string GetMediaType(this WorkbookExportFileType fileType)
		{
			switch (fileType)
			{
				case WorkbookExportFileType.XLSX:
					return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
				case WorkbookExportFileType.PDF:
					return "application/pdf";
				case WorkbookExportFileType.Excel97:
					return "application/vnd.ms-excel";
				default:
					throw new Exception($"No media type mapped for export file type: '{fileType}'");
			}
		}

		public static string GetRelevantProfileSetting(this WorkbookExportFileType fileType)
		{
			switch (fileType)
			{
				case WorkbookExportFileType.XLSX:
				case WorkbookExportFileType.Excel97:
					return "Export_XLSX";
				case WorkbookExportFileType.PDF:
					return "Export_PDF";
				default:
					throw new Exception($"No profile setting mapped for export file type: '{fileType}'");
			}
		}
	}
}
