/*
 * Builds the Syncfusion XlsIO engine wrapper that workbooks are created from. Create registers the
 * licence before constructing the engine. ExcelApplication then fixes the default file version at
 * Excel 2010 and exposes the engine's application object. Disposing the wrapper disposes the
 * engine it holds.
 */
using System;
using Syncfusion.Licensing;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.SyncFusion
{
    public static class ExcelApplicationFactory
    {
        private const string LicenseKey = "<SYNCFUSION_LICENSE_KEY>";

        public static ExcelApplication Create()
        {
            // The licence is registered on every call, always before an engine is created.
            LoadLicense();
            var engine = new ExcelEngine();
            return new ExcelApplication(engine);
        }

        private static void LoadLicense()
        {
            SyncfusionLicenseProvider.RegisterLicense(LicenseKey);
        }
    }

    public class ExcelApplication : IDisposable
    {
        private ExcelEngine ExcelEngine { get; }

        public ExcelApplication(ExcelEngine engine)
        {
            ExcelEngine = engine;
            var application = ExcelEngine.Excel;
            application.DefaultVersion = ExcelVersion.Excel2010;
            Application = application;
        }

        public IApplication Application { get; }

        public IWorkbook CreateEmptyWorkbook()
        {
            // Creates a workbook that holds a single worksheet.
            return Application.Application.Workbooks.Create(1);
        }

        public void Dispose()
        {
            ExcelEngine.Dispose();
        }
    }
}
