using System;
using Dorlavex.Sync.CrossRuntime.Normalizers;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Provide logic to give a formatted cell value, based on column type.
    /// </summary>
    internal class FormattedCell
    {
        /// <summary>
        /// Holds one raw cell and the column type it is formatted by.
        /// </summary>
        public FormattedCell(string nonFormattedCell, string dataType, bool doubleQuoteWrap)
        {
            CellValue = nonFormattedCell;
            DataType = dataType;
            DoubleQuoteWrap = doubleQuoteWrap;
        }

        private string CellValue { get; }

        private string DataType { get; }

        private bool DoubleQuoteWrap { get; }

        /// <summary>
        /// Cell content - formatted based on the cell's data-type.
        /// </summary>
        public string GetValue()
        {
            var cellContents = CellValue;

            // Empty or whitespace numbers become "0" before the decimal conversion below, so the
            // numeric path never gets a blank value.
            if (DataType.StartsWith("N", StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(cellContents))
                cellContents = "0";

            // The comparison here is exact and case-sensitive, so a lowercase "u" or "t" is not
            // normalized; FormattedRows always passes upper case.
            if ((DataType == "U") || (DataType == "T"))
                cellContents = new TextDataNormalizer(false).Normalize(cellContents, DataType);

            // X-typed columns are always sent as empty, whatever the source held.
            if (DataType.StartsWith("X", StringComparison.OrdinalIgnoreCase))
                cellContents = string.Empty;

            // attempt to convert any decimal type column, e.g N1,N2,N3 etc
            if (DataType.StartsWith("N", StringComparison.OrdinalIgnoreCase))
                if (DataType.Length > 1 && !DataType.Equals("NB", StringComparison.OrdinalIgnoreCase))
                {
                    // decimal count from the column type (would look like N1, or N2 etc)
                    var count = int.Parse(DataType.Substring(1));

                    // N0 leaves the value unchanged; for example with N2 the value is converted to
                    // two decimals, and "0" is used when the conversion returns null.
                    if (count > 0)
                        cellContents = Dorlavex.Sync.CrossRuntime.Utilities.ConvertFloatToDecimal(cellContents, count) ?? "0";
                }

            // Quote wrapping happens last so it wraps the final formatted text.
            if (DoubleQuoteWrap)
                cellContents = Utilities.DoubleQuoteWrap(cellContents);

            return cellContents;
        }
    }
}
