// Stand-in for Syncfusion.Pdf.PdfDocument: the document the Excel-to-PDF converter returns, held as a PDFsharp
// document and written out by Save.
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syncfusion.ExcelToPDFConverter.Base")]

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        public PdfDocument()
            : this(new PdfSharp.Pdf.PdfDocument())
        {
        }

        internal PdfDocument(PdfSharp.Pdf.PdfDocument document)
        {
            Document = document;
        }

        internal PdfSharp.Pdf.PdfDocument Document { get; }

        public int PageCount => Document.PageCount;

        public void Save(Stream stream)
        {
            Document.Save(stream, false);
        }

        public void Close()
        {
            Document.Close();
        }
    }
}
