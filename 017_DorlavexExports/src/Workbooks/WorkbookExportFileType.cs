namespace Dorlavex.Exports.Workbooks
{
    /// <summary>
    /// Output formats an export can produce: a spreadsheet or a PDF.
    /// </summary>
    public enum WorkbookExportFileType
    {
        XLSX,
        PDF,
        /// <summary>The legacy Excel 97-2003 workbook (.xls).</summary>
        Excel97
    }
}
