// Stand-in for Syncfusion XlsIO's workbook and sheet collection (Syncfusion.XlsIO.IWorkbook, IWorksheets) over a
// ClosedXML XLWorkbook. Conditional formats gathered on the sheets are written into the workbook when it is saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }

        void SaveAs(Stream stream);

        void SaveAs(string fileName);
    }

    public interface IWorksheets : IEnumerable
    {
        int Count { get; }

        IWorksheet this[int index] { get; }

        IWorksheet this[string name] { get; }

        IWorksheet Create();

        IWorksheet Create(string name);

        void Remove(int index);
    }

    internal class WorkbookImpl : IWorkbook, IWorksheets, IDisposable
    {
        private readonly Dictionary<IXLWorksheet, WorksheetImpl> _sheets = new Dictionary<IXLWorksheet, WorksheetImpl>();

        internal WorkbookImpl(XLWorkbook workbook)
        {
            XL = workbook;
        }

        internal XLWorkbook XL { get; }

        public IWorksheets Worksheets => this;

        public int Count => XL.Worksheets.Count;

        public IWorksheet this[int index] => Wrap(XL.Worksheet(index + 1));

        public IWorksheet this[string name] => XL.Worksheets.TryGetWorksheet(name, out var sheet) ? Wrap(sheet) : null;

        public IWorksheet Create()
        {
            var number = XL.Worksheets.Count + 1;
            while (XL.Worksheets.Contains("Sheet" + number))
            {
                number++;
            }
            return Create("Sheet" + number);
        }

        public IWorksheet Create(string name)
        {
            return Wrap(XL.Worksheets.Add(name));
        }

        public void Remove(int index)
        {
            var sheet = XL.Worksheet(index + 1);
            _sheets.Remove(sheet);
            sheet.Delete();
        }

        public IEnumerator GetEnumerator()
        {
            return XL.Worksheets.Select(Wrap).ToList().GetEnumerator();
        }

        public void SaveAs(Stream stream)
        {
            ApplyPendingFormats();
            XL.SaveAs(stream);
        }

        public void SaveAs(string fileName)
        {
            ApplyPendingFormats();
            XL.SaveAs(fileName);
        }

        internal void ApplyPendingFormats()
        {
            foreach (var sheet in _sheets.Values)
            {
                sheet.ApplyConditionalFormats();
            }
        }

        private WorksheetImpl Wrap(IXLWorksheet sheet)
        {
            if (!_sheets.TryGetValue(sheet, out var wrapped))
            {
                wrapped = new WorksheetImpl(this, sheet);
                _sheets.Add(sheet, wrapped);
            }
            return wrapped;
        }

        public void Dispose()
        {
            XL.Dispose();
        }
    }
}
