// Stand-in for Syncfusion XlsIO's page setup (Syncfusion.XlsIO.IPageSetup): each setting goes to ClosedXML's page
// setup and is kept here too, so the PDF converter reads it back as XlsIO's converter does.
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IPageSetup
    {
        double TopMargin { get; set; }
        double BottomMargin { get; set; }
        double LeftMargin { get; set; }
        double RightMargin { get; set; }
        double HeaderMargin { get; set; }
        double FooterMargin { get; set; }
        bool IsSummaryRowBelow { get; set; }
        string LeftHeader { get; set; }
        string CenterHeader { get; set; }
        string RightHeader { get; set; }
        string LeftFooter { get; set; }
        string CenterFooter { get; set; }
        string RightFooter { get; set; }
        int FitToPagesTall { get; set; }
        int FitToPagesWide { get; set; }
        bool IsFitToPage { get; set; }
        ExcelPageOrientation Orientation { get; set; }
        ExcelPaperSize PaperSize { get; set; }
        string PrintTitleRows { get; set; }
    }

    internal class PageSetupImpl : IPageSetup
    {
        private readonly IXLWorksheet _sheet;
        private string _leftHeader, _centerHeader, _rightHeader, _leftFooter, _centerFooter, _rightFooter, _printTitleRows;
        private int _fitToPagesTall = 1, _fitToPagesWide = 1;
        private bool _isFitToPage;
        private ExcelPageOrientation _orientation = ExcelPageOrientation.Portrait;
        private ExcelPaperSize _paperSize = ExcelPaperSize.PaperA4;

        internal PageSetupImpl(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        private IXLPageSetup XL => _sheet.PageSetup;

        public double TopMargin { get => XL.Margins.Top; set => XL.Margins.Top = value; }
        public double BottomMargin { get => XL.Margins.Bottom; set => XL.Margins.Bottom = value; }
        public double LeftMargin { get => XL.Margins.Left; set => XL.Margins.Left = value; }
        public double RightMargin { get => XL.Margins.Right; set => XL.Margins.Right = value; }
        public double HeaderMargin { get => XL.Margins.Header; set => XL.Margins.Header = value; }
        public double FooterMargin { get => XL.Margins.Footer; set => XL.Margins.Footer = value; }

        public bool IsSummaryRowBelow
        {
            get => _sheet.Outline.SummaryVLocation == XLOutlineSummaryVLocation.Bottom;
            set => _sheet.Outline.SummaryVLocation = value ? XLOutlineSummaryVLocation.Bottom : XLOutlineSummaryVLocation.Top;
        }

        public string LeftHeader { get => _leftHeader; set => _leftHeader = SetText(XL.Header.Left, value); }
        public string CenterHeader { get => _centerHeader; set => _centerHeader = SetText(XL.Header.Center, value); }
        public string RightHeader { get => _rightHeader; set => _rightHeader = SetText(XL.Header.Right, value); }
        public string LeftFooter { get => _leftFooter; set => _leftFooter = SetText(XL.Footer.Left, value); }
        public string CenterFooter { get => _centerFooter; set => _centerFooter = SetText(XL.Footer.Center, value); }
        public string RightFooter { get => _rightFooter; set => _rightFooter = SetText(XL.Footer.Right, value); }

        public int FitToPagesTall { get => _fitToPagesTall; set { _fitToPagesTall = value; ApplyFit(); } }
        public int FitToPagesWide { get => _fitToPagesWide; set { _fitToPagesWide = value; ApplyFit(); } }
        public bool IsFitToPage { get => _isFitToPage; set { _isFitToPage = value; ApplyFit(); } }

        public ExcelPageOrientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                XL.PageOrientation = value == ExcelPageOrientation.Landscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
            }
        }

        public ExcelPaperSize PaperSize
        {
            get => _paperSize;
            set
            {
                _paperSize = value;
                XL.PaperSize = (XLPaperSize)(int)value;
            }
        }

        public string PrintTitleRows
        {
            get => _printTitleRows;
            set
            {
                _printTitleRows = value;
                // A null or empty value only changes what is read back here. Rows already set to
                // repeat on the ClosedXML sheet stay, whereas XlsIO drops the print titles.
                if (!string.IsNullOrEmpty(value))
                {
                    XL.SetRowsToRepeatAtTop(value);
                }
            }
        }

        private static string SetText(IXLHFItem item, string text)
        {
            item.Clear();
            if (!string.IsNullOrEmpty(text))
            {
                item.AddText(text, XLHFOccurrence.AllPages);
            }
            return text;
        }

        private void ApplyFit()
        {
            if (_isFitToPage)
            {
                XL.FitToPages(_fitToPagesWide, _fitToPagesTall);
            }
            else
            {
                // With fit-to-page off, every fit setter puts ClosedXML's scale back to 100. This
                // stub has no Zoom, which XlsIO's page setup offers for setting that scale.
                XL.Scale = 100;
            }
        }
    }
}
