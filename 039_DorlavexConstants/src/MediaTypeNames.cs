/*
 * Standard MIME type strings for CSV, JSON, Excel XLSX and XML content.
 */
namespace Dorlavex.Constants
{
    public static class MediaTypeNames
    {
        public const string Csv = "text/csv";
        public const string Json = "application/json";
        public const string Xlsx = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        public const string Xml = "application/xml";
    }
}
