/*
 * Provides small helpers for writing into worksheet cells. These write HTML-decoded text, a
 * localised no-results message in A1, or raw values.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Extensions.EncodingExtensions;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.InformationPopulation
{
	internal static class SpreadsheetInformationPopulation
	{
		internal static void AddText(this IWorksheet currentSheet, int rowIndex, int columnIndex, string text)
		{
			// Null or whitespace text leaves the cell untouched rather than overwriting it with an
			// empty string.
			if (string.IsNullOrWhiteSpace(text))
			{
				return;
			}

			text = text.HtmlDecode();
			currentSheet[rowIndex, columnIndex].Text = text;
		}

		internal static void OutputNoResults(IWorksheet currentSheet)
		{
			AddText(currentSheet, 1, 1, Language.NoResults);
		}

		/// <summary>
		/// A string argument binds to this overload, which sets Value. Any other object goes to the
		/// overload below, which sets Value2.
		/// </summary>
		internal static void OutputValue(IWorksheet currentSheet, int rowIndex, int columnIndex, string value)
		{
			currentSheet[rowIndex, columnIndex].Value = value;
		}

		internal static void OutputValue(IWorksheet currentSheet, int rowIndex, int columnIndex, object value)
		{
			currentSheet[rowIndex, columnIndex].Value2 = value;
		}
	}
}
