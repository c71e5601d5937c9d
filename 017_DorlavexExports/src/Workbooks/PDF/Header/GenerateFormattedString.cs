/*
 * Formats the page header sections. The left section has a bold 12-point title line above a
 * 10-point grey subtitle. The right section starts with a newline, which drops its 11-point black
 * text to the second line. User text is escaped.
 */
using static Dorlavex.Exports.Workbooks.PDF.ExcelFormattingStrings;

namespace Dorlavex.Exports.Workbooks.PDF.Header
{
	public class GenerateFormattedString
	{
		internal static string HeaderLeft(string title, string subTitle)
		{
			string first = Bold + Font.Size(12) + Font.ArialBold + EscapeFormattingCodes(title);
			string second = Font.Size(10) + Palette.DorlavexGrey + Font.ArialRegular + EscapeFormattingCodes(subTitle) + '\n';
			return first + '\n' + second;
		}

		internal static string HeaderRight(string topRight)
		{
			return "\n" + Bold + Bold + Font.Size(11) + Palette.Black + Font.ArialRegular + EscapeFormattingCodes(topRight);
		}
	}
}
