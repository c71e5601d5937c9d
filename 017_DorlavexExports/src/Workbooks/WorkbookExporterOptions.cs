/*
 * Groups the user-chosen settings for a workbook export. These cover row autofit, frozen headers
 * and columns, table styling, truncation of paragraph values, the column group header and style
 * settings.
 */
using Dorlavex.Master.Settings.TypedValues;

namespace Dorlavex.Exports.Workbooks
{
	public class WorkbookExporterOptions
	{
		public bool AutoFitRows { get; set; }

		public bool FreezeColumnHeaders { get; set; }

		public int FreezeColumns { get; set; }

		public bool TableStyle { get; set; }

		public bool TruncateParagraphPropertyValues { get; set; }

		public bool ShowColumnGroupHeader { get; set; }

		/// <summary>
		/// The initialiser means the style settings are never null unless a caller assigns null.
		/// </summary>
		public FSUserStyleSettings UserStyleSettings { get; set; } = new FSUserStyleSettings();
	}
}
