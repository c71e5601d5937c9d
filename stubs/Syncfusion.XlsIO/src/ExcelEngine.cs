// Stand-in for Syncfusion XlsIO's engine and application (Syncfusion.XlsIO.ExcelEngine, IApplication, IWorkbooks):
// workbooks are ClosedXML workbooks; disposing the engine disposes every workbook it made.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }

        IApplication Application { get; }

        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Create(int numberOfSheets);
    }

    public class ExcelEngine : IDisposable
    {
        private readonly ExcelApplicationImpl _application = new ExcelApplicationImpl();

        public IApplication Excel => _application;

        public void Dispose()
        {
            _application.Dispose();
        }
    }

    internal class ExcelApplicationImpl : IApplication, IWorkbooks, IDisposable
    {
        private readonly List<WorkbookImpl> _workbooks = new List<WorkbookImpl>();

        /// <summary>
        /// Only stored here: workbooks are always ClosedXML ones, while XlsIO creates new workbooks
        /// in this version.
        /// </summary>
        public ExcelVersion DefaultVersion { get; set; } = ExcelVersion.Excel2007;

        public IApplication Application => this;

        public IWorkbooks Workbooks => this;

        public IWorkbook Create(int numberOfSheets)
        {
            var workbook = new XLWorkbook();
            for (var i = 1; i <= numberOfSheets; i++)
            {
                workbook.Worksheets.Add("Sheet" + i);
            }
            var result = new WorkbookImpl(workbook);
            _workbooks.Add(result);
            return result;
        }

        public void Dispose()
        {
            foreach (var workbook in _workbooks)
            {
                workbook.Dispose();
            }
            _workbooks.Clear();
        }
    }
}
