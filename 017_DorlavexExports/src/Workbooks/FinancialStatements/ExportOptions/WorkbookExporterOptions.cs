/*
 * Option types for financial statement workbook exports. They cover header text (validation limits
 * each field to 50 characters), page scaling and orientation, and where group totals sit.
 * GroupTotalPosition serialises to JSON by name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.FinancialStatements.ExportOptions
{
    public class HeaderOptions
    {
        [StringLength(50)] public string SubTitle { get; set; }
        [StringLength(50)] public string Title { get; set; }
        [StringLength(50)] public string TopRight { get; set; }
    }

    public class ScalingOptions
    {
        public FitToPageOptions FitToPage { get; set; }
        public ExcelPageOrientation Orientation { get; set; }
        public ExcelPaperSize PageSize { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum GroupTotalPosition
    {
        Above,
        Below
    }

    /// <summary>
    /// The explicit values start at 1, so a default zero value matches none of the named options.
    /// </summary>
    public enum FitToPageOptions
    {
        Original = 1,
        FitToPageWidth = 2,
        FitToOnePage = 3
    }
}
