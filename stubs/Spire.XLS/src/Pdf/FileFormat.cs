// Stand-in for Spire.Pdf.FileFormat, which the real Spire.XLS package ships in its Spire.Pdf assembly beside
// Spire.XLS; Dorlavex only names its PDF member.
namespace Spire.Pdf
{
    public enum FileFormat
    {
        PDF,
        XPS,
        DOCX,
        HTML
    }
}
