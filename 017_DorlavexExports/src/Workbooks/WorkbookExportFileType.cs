namespace Dorlavex.Exports.Workbooks
{
    /// <summary>
    /// Output formats an export can produce: a spreadsheet or a PDF.
    /// </summary>
    public enum WorkbookExportFileType
    {
        XLSX,
        PDF
    }
}
