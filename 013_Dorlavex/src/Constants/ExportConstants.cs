/*
 * Row and column caps for exports; the xls and xlsx rows are 2^16 and 2^20, and the columns 2^8
 * and 2^14.
 */
namespace Dorlavex.Constants
{
    public static class ExportConstants
    {
        public const int MaxNonTabularRows = 10000;

        // https://support.office.com/en-us/article/excel-specifications-and-limits-ca36e2dc-1f09-4620-b726-67c00b05040f
        public const int MaxXlsColumns = 256;
        public const int MaxXlsRows = 65536;
        public const int MaxXlsxColumns = 16384;
        public const int MaxXlsxRows = 1048576;
    }
}
