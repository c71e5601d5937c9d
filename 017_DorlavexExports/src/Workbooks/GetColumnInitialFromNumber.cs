/*
 * Converts a 1-based column number into a spreadsheet column name such as A, Z or AB.
 */
using Dorlavex.Models.ProcessedQueryResult;

namespace Dorlavex.Exports.Workbooks
{
    public static class GetColumnInitialFromNumber
    {
        public static string ForColumnNumber(int column)
        {
            string columnString = string.Empty;
            decimal columnNumber = column;

            // Bijective base 26, e.g. 28: (27 % 26) = 1 gives B, then (28 - 2) / 26 = 1 gives A,
            // so AB; zero or negative input returns an empty string.
            while (columnNumber > 0)
            {
                decimal currentLetterNumber = (columnNumber - 1) % 26;
                columnString = ((char)(currentLetterNumber + 65)).ToString() + columnString;
                columnNumber = (columnNumber - (currentLetterNumber + 1)) / 26;
            }

            return columnString;
        }
    }
}
