// Stand-in for Spire.Xls.Workbook and its WorksheetsCollection over a ClosedXML XLWorkbook. Conditional formats
// gathered on the sheets are written into the workbook when it is saved; PDF output is drawn by WorkbookPdfWriter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Spire.Xls.Core.Spreadsheet;

namespace Spire.Xls
{
    public class Workbook : IDisposable
    {
        private readonly Dictionary<int, Color> _palette = new Dictionary<int, Color>();

        public Workbook()
        {
            XL = new XLWorkbook();
            Worksheets = new WorksheetsCollection(this);
            // A new Spire workbook starts with three empty sheets.
            for (var i = 1; i <= 3; i++)
            {
                CreateEmptySheet("Sheet" + i);
            }
        }

        internal XLWorkbook XL { get; }

        internal List<XlsConditionalFormat> ConditionalFormats { get; } = new List<XlsConditionalFormat>();

        public ExcelVersion Version { get; set; } = ExcelVersion.Version97to2003;

        public WorksheetsCollection Worksheets { get; }

        public Worksheet CreateEmptySheet()
        {
            var number = XL.Worksheets.Count + 1;
            while (XL.Worksheets.Contains("Sheet" + number))
            {
                number++;
            }
            return CreateEmptySheet("Sheet" + number);
        }

        public Worksheet CreateEmptySheet(string name)
        {
            return Worksheets.Add(XL.Worksheets.Add(name));
        }

        /// <summary>
        /// The palette only matters to the binary .xls format; ClosedXML writes every colour as RGB, so the
        /// slot is only recorded.
        /// </summary>
        public void ChangePaletteColor(Color color, int index)
        {
            _palette[index] = color;
        }

        public void SaveToStream(Stream stream, FileFormat fileFormat)
        {
            foreach (var conditionalFormat in ConditionalFormats)
            {
                conditionalFormat.Apply();
            }

            if (fileFormat == FileFormat.PDF)
            {
                WorkbookPdfWriter.Write(this, stream);
                return;
            }

            // ClosedXML writes Office Open XML only, so Version97to2003 also gets an .xlsx package.
            XL.SaveAs(stream);
        }

        public void Dispose()
        {
            XL.Dispose();
        }
    }

    public class WorksheetsCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();

        internal WorksheetsCollection(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => _sheets.Count;

        public Worksheet this[int index] => _sheets[index];

        public Worksheet this[string name] => _sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public void Clear()
        {
            foreach (var sheet in _sheets)
            {
                sheet.XL.Delete();
            }
            _sheets.Clear();
            _workbook.ConditionalFormats.Clear();
        }

        internal Worksheet Add(IXLWorksheet sheet)
        {
            var worksheet = new Worksheet(_workbook, sheet);
            _sheets.Add(worksheet);
            return worksheet;
        }

        public IEnumerator<Worksheet> GetEnumerator() => _sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
