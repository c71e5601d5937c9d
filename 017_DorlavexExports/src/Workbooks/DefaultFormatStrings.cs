/*
 * Excel number formats with thousands separators and two decimals; for example, 1234.5 shows as
 * 1,234.50.
 */
namespace Dorlavex.Exports.Workbooks
{
    public static class DefaultFormatStrings
    {
        public const string Decimal = "#,##0.00";

        public const string Percentage = "#,##0.00%";
    }
}
