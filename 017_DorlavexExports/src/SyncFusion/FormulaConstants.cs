/*
 * Chooses the argument separator for spreadsheet formulas from the current culture: a semicolon
 * when numbers use a comma as the decimal separator, otherwise a comma.
 */
using System.Globalization;

namespace Dorlavex.Exports.SyncFusion
{
    internal static class FormulaConstants
    {
        private const char DEFAULT_ARGUMENT_SEPARATOR = ',';
        private const char EUROPEAN_LANGUAGE_ARGUMENT_SEPARATOR = ';';

        public static char GetArgumentSeparatorForCurrentCulture()
        {
            return CultureRequiresEuropeanFormulaSeparator() ? EUROPEAN_LANGUAGE_ARGUMENT_SEPARATOR : DEFAULT_ARGUMENT_SEPARATOR;
        }

        private static bool CultureRequiresEuropeanFormulaSeparator()
        {
            // Example: under a culture that writes one and a half as 1,5, this returns true, so
            // formulas are built as IF(A;B;C).
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
        }
    }
}
