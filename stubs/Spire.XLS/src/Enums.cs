// Stand-in for Spire.Xls's enumerations that Dorlavex uses (file formats, versions, alignments, condition kinds).
namespace Spire.Xls
{
    public enum ExcelVersion
    {
        Version97to2003,
        Version2007,
        Version2010,
        Version2013,
        Version2016
    }

    /// <summary>
    /// Spire.Xls's own FileFormat has more members, such as CSV.
    /// </summary>
    public enum FileFormat
    {
        Version97to2003,
        Version2007,
        Version2010,
        Version2013,
        Version2016,
        PDF
    }

    public enum HorizontalAlignType
    {
        General,
        Left,
        Center,
        Right,
        Fill,
        Justify,
        CenterAcrossSelection,
        Distributed
    }

    public enum VerticalAlignType
    {
        Top,
        Center,
        Bottom,
        Justify,
        Distributed
    }

    public enum ConditionalFormatType
    {
        CellValue,
        Formula
    }

    public enum ComparisonOperatorType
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
}
