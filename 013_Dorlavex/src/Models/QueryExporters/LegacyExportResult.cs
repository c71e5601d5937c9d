/*
 * Turns a Spire.Xls workbook into bytes in the file type given at construction. Excel97 saves in
 * the 97–2003 format, PDF saves as PDF, and every other type saves in the 2010 format.
 */
using System.IO;

using Dorlavex.Exports;
using Dorlavex.Exports.Workbooks;

using Spire.Xls;

namespace Dorlavex.Models.QueryExporters
{
    class LegacyExportResult : IExportResult
    {
        internal LegacyExportResult(Workbook result, WorkbookExportFileType exportFileType)
        {
            this.Result = result;
            this.ExportFileType = exportFileType;
        }

        public WorkbookExportFileType ExportFileType { get; }
        public Workbook Result { get; }

        public byte[] GetOutput()
        {
            MemoryStream ms = new MemoryStream();
            // The workbook's Version is set to 97–2003 before every save, whatever output format
            // follows, and the change stays on the workbook this object shares.
            Result.Version = ExcelVersion.Version97to2003;
            if (ExportFileType == WorkbookExportFileType.Excel97)
                Result.SaveToStream(ms, FileFormat.Version97to2003);
            else if (ExportFileType == WorkbookExportFileType.PDF)
                Result.SaveToStream(ms, FileFormat.PDF);
            else
                Result.SaveToStream(ms, FileFormat.Version2010);
            return ms.ToArray();
        }
    }
}
