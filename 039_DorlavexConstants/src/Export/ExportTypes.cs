/*
 * Holds uppercase export format codes, each value being its constant name in capitals, such as Csv
 * giving "CSV".
 */
namespace Dorlavex.Constants.Export
{
    public static class ExportTypes
    {
        public const string Csv = "CSV";
        public const string Kml = "KML";
        public const string Pdf = "PDF";
        public const string Print = "PRINT";
        public const string Xlsx = "XLSX";
    }
}
