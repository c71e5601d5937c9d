/*
 * Builds the control codes that Excel uses in page header and footer text. Each constant or helper
 * returns an ampersand code: section alignment, inline styles, page and date fields, a font name
 * and style, a size, or a colour. The codes are meant to be concatenated in front of the text they
 * affect. EscapeFormattingCodes lets arbitrary text be placed among these codes without any
 * ampersands in it being read as codes.
 */
namespace Dorlavex.Exports.Workbooks.PDF
{
	/// <summary>
	/// Formatting strings for use in Excel headers and footers.
	///
	/// Full syntax:
	/// https://support.office.com/en-us/article/Create-headers-or-footers-in-Excel-728be03a-0138-4b5b-8b09-e79683b5164c
	/// </summary>
	public static class ExcelFormattingStrings
	{
		/// <summary>
		/// This is the bare single ampersand that EscapeFormattingCodes looks for. It is private so
		/// that callers use the escaped Ampersand form.
		/// </summary>
		private const string AmpersandRaw = "&";

		public const string AlignCenter = "&C";
		public const string AlignLeft = "&L";
		public const string AlignRight = "&R";
		/// <summary>
		/// A doubled ampersand prints one literal ampersand instead of starting a code.
		/// </summary>
		public const string Ampersand = "&&";
		public const string Bold = "&B";
		public const string CurrentDate = "&D";
		public const string CurrentTime = "&T";
		public const string DocumentName = "&F";
		public const string DoubleUnderline = "&E";
		public const string FilePath = "&Z";
		public const string Italic = "&I";
		public const string PageNumber = "&P";
		public const string Strikethrough = "&S";
		public const string Subscript = "&Y";
		public const string Superscript = "&X";
		public const string TotalPages = "&N";
		public const string Underline = "&U";
		public const string WorksheetName = "&A";

		/// <summary>
		/// Offsets the printed page number, so PageNumberMinus(2) yields "&amp;P-2" and page 5
		/// prints as 3.
		/// </summary>
		public static string PageNumberMinus(int numberToMinus)
		{
			return $"&P-{numberToMinus}";
		}

		public static string PageNumberPlus(int numberToPlus)
		{
			return $"&P+{numberToPlus}";
		}

		/// <summary>
		/// Doubles every ampersand, so "R&amp;D" becomes "R&amp;&amp;D" and prints unchanged. Null
		/// input returns null.
		/// </summary>
		public static string EscapeFormattingCodes(string raw)
		{
			return raw?.Replace(AmpersandRaw, Ampersand);
		}

		/// <summary>
		/// Each font code is an ampersand followed by the quoted font name and style, separated by
		/// a comma.
		/// </summary>
		public static class Font
		{
			public const string ArialBold = "&\"Arial,Bold\"";
			public const string ArialItalic = "&\"Arial,Italic\"";
			public const string ArialRegular = "&\"Arial,Regular\"";
			public const string CalibriBold = "&\"Calibri,Bold\"";
			public const string CalibriItalic = "&\"Calibri,Italic\"";
			public const string CalibriRegular = "&\"Calibri,Regular\"";
			public const string TimesNewRomanBold = "&\"Times New Roman,Bold\"";
			public const string TimesNewRomanItalic = "&\"Times New Roman,Italic\"";
			public const string TimesNewRomanRegular = "&\"Times New Roman,Regular\"";

			/// <summary>
			/// Produces "&amp;K" followed by the given six-digit hex colour. The default gives the
			/// same string as Palette.Black.
			/// </summary>
			public static string Colour(string hexCode = "000000")
			{
				return "&K" + hexCode;
			}

			/// <summary>
			/// Produces an ampersand followed by the point size, so Size(8) yields "&amp;8".
			/// </summary>
			public static string Size(int points = 12)
			{
				return $"&{points}";
			}
		}

		/// <summary>
		/// Ready-made colour codes, each the same string that Font.Colour would build from its hex
		/// value.
		/// </summary>
		public static class Palette
		{
			public const string Black = "&K000000";
			public const string DorlavexBlue = "&K4EC6E0";
			public const string DorlavexDarkBlue = "&K0070AA";
			public const string DorlavexFuschia = "&KD8376A";
			public const string DorlavexGreen = "&K00A786";
			public const string DorlavexGrey = "&K5E5F62";
			public const string DorlavexGreyDark = "&K3B3C3E";
			public const string DorlavexGreyDarker = "&K222324";
			public const string DorlavexGreyLight = "&K939598";
			public const string DorlavexGreyLighter = "&KC7C8CA";
			public const string DorlavexOrange = "&KF36F31";
			public const string DorlavexPurple = "&K6850A1";
			public const string DorlavexRed = "&KEE3402";
			public const string DorlavexYellow = "&KFCB940";
			public const string White = "&KFFFFFF";
		}
	}
}
