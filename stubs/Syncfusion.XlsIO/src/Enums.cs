// Stand-in for Syncfusion XlsIO's enumerations (Syncfusion.XlsIO): the values Dorlavex.Exports and Dorlavex.Rebates use.
// Paper sizes keep Excel's own numbering, which ClosedXML's XLPaperSize shares.
namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Excel97to2003,
        Excel2007,
        Excel2010,
        Excel2013,
        Excel2016,
        Xlsx
    }

    public enum ExcelVAlign
    {
        VAlignTop,
        VAlignCenter,
        VAlignBottom,
        VAlignJustify,
        VAlignDistributed
    }

    public enum ExcelHAlign
    {
        HAlignGeneral,
        HAlignLeft,
        HAlignCenter,
        HAlignRight,
        HAlignFill,
        HAlignJustify,
        HAlignCenterAcrossSelection,
        HAlignDistributed
    }

    public enum ExcelLineStyle
    {
        None,
        Thin,
        Medium,
        Dashed,
        Dotted,
        Thick,
        Double,
        Hair
    }

    public enum ExcelBordersIndex
    {
        DiagonalDown = 5,
        DiagonalUp = 6,
        EdgeLeft = 7,
        EdgeTop = 8,
        EdgeBottom = 9,
        EdgeRight = 10
    }

    /// <summary>
    /// Only eight of XlsIO's palette colours are defined in this stub; XlsIO's ExcelKnownColors has
    /// many more.
    /// </summary>
    public enum ExcelKnownColors
    {
        Black = 8,
        White = 9,
        Red = 10,
        Green = 11,
        Blue = 12,
        Yellow = 13,
        Grey_25_percent = 22,
        Grey_50_percent = 23
    }

    /// <summary>
    /// Only cell-value and formula conditions exist here; XlsIO's ExcelCFType also has kinds such
    /// as data bars, colour scales and icon sets.
    /// </summary>
    public enum ExcelCFType
    {
        CellValue = 1,
        Formula = 2
    }

    public enum ExcelComparisonOperator
    {
        None,
        Between,
        NotBetween,
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterOrEqual,
        LessOrEqual
    }

    public enum ExcelGroupBy
    {
        ByRows,
        ByColumns
    }

    public enum ExcelPageOrientation
    {
        Portrait = 1,
        Landscape = 2
    }

    public enum ExcelPaperSize
    {
        PaperLetter = 1,
        PaperLetterSmall = 2,
        PaperTabloid = 3,
        PaperLedger = 4,
        PaperLegal = 5,
        PaperStatement = 6,
        PaperExecutive = 7,
        PaperA3 = 8,
        PaperA4 = 9,
        PaperA4Small = 10,
        PaperA5 = 11,
        PaperB4 = 12,
        PaperB5 = 13
    }
}
