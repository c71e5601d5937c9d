/*
 * Formats each footer section as 8-point Arial Regular in a dark grey. The left section shows the
 * print date, the centre shows the escaped user name, and the right shows "page N of M" through
 * page and total-page field codes.
 */
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Globalization;

namespace Dorlavex.Exports.Workbooks.PDF.Footer
{
	public class GenerateFormattedString
	{
		internal static string FooterCentre(string userDisplayName)
		{
			return @"&""Arial,Regular""" + ExcelFormattingStrings.Font.Size(8) + ExcelFormattingStrings.Palette.DorlavexGreyDarker + ExcelFormattingStrings.EscapeFormattingCodes(userDisplayName);
		}

		internal static string FooterLeft(DateTime datePrinted)
		{
			// The backslash escapes @ so that it prints literally. hh and tt give a 12-hour time
			// with an AM/PM marker, and month names follow the current culture.
			return @"&""Arial,Regular""" + ExcelFormattingStrings.Font.Size(8) + ExcelFormattingStrings.Palette.DorlavexGreyDarker + datePrinted.ToString("dd MMMM yyyy \\@ hh:mm tt", CultureInfo.CurrentCulture);
		}

		internal static string FooterRight()
		{
			return @"&""Arial,Regular""" + ExcelFormattingStrings.Font.Size(8) + ExcelFormattingStrings.Palette.DorlavexGreyDarker + Language.Page + " " + ExcelFormattingStrings.PageNumber + ' ' + Language.Of + ' ' + ExcelFormattingStrings.TotalPages;
		}
	}
}
