/*
 * Wraps an Excel formula so that any error result shows as 0, using the current culture's argument
 * separator.
 */
using Dorlavex.Exports.SyncFusion;

namespace Dorlavex.Exports.Workbooks.Formulas
{
	internal static class WrapFormulaInErrorCheck
	{
		public static string ForFormula(string formula)
		{
			return $"IF(ISERROR({formula}){FormulaConstants.GetArgumentSeparatorForCurrentCulture()}0{FormulaConstants.GetArgumentSeparatorForCurrentCulture()}{formula})";
		}
	}
}
