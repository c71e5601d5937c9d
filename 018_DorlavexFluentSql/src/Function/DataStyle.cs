/*
 * Numeric style codes for type conversions, grouped by source type: XML, money, float, binary and
 * date/time. Each member sets its integer code explicitly, so casting a member to int gives the
 * code to emit.
 */
namespace Dorlavex.FluentSql.Function
{
	public enum XmlDataStyle
	{
		Default = 0,
		PreserveWhiteSpace = 1,
		InternalDTD = 2,
		/// <summary>
		/// This value is the bitwise combination of the two values above, since 1 | 2 equals 3.
		/// </summary>
		PreserveWhiteSpaceAndInternalDTD = 3
	}

	public enum MoneyDataStyle
	{
		NoCommas2DecimalPlaces = 0,
		Commas2DecimalPlaces = 1,
		NoCommas4DecimalPlaces = 2
	}

	public enum FloatDataStyle
	{
		Max6Digits = 0,
		Always8Digits = 1,
		Always16Digits = 2,
		Lossless = 3
	}

	public enum BitDataStyle
	{
		ASCII = 0,
		HexWith0x = 1,
		HexWithout0x = 2
	}

	//These names are quite confusing, so I have written them out with their full names for clarity
	//https://docs.microsoft.com/en-us/sql/t-sql/functions/cast-and-convert-transact-sql?view=sql-server-2017
	public enum DateTimeDataStyle
	{
		/// <summary>
		/// Default is 100 rather than 0, so default(DateTimeDataStyle) is 0, which matches no
		/// member.
		/// </summary>
		Default = 100,
		/// <summary>
		/// Paired formats differ by 100: the form without century uses the bare code and the full
		/// form adds 100, for example 1 and 101.
		/// </summary>
		USWithoutCentury = 1,
		US = 101,
		ANSIWithoutCentury = 2,
		ANSI = 102,
		BritishFrenchWithoutCentury = 3,
		BritishFrench = 103,
		GermanWithoutCentury = 4,
		German = 104,
		ItalianWithoutCentury = 5,
		Italian = 105,
		DayMonthYearWithoutCentury = 6,
		DayMonthYear = 106,
		MonthDayYearWithoutCentury = 7,
		MonthDayYear = 107,
		TimeOnly = 108,
		DefaultPlusMilliseconds = 109,
		USAWithoutCentury = 10,
		USA = 110,
		JapanWithoutCentury = 11,
		Japan = 111,
		ISOWithoutCentury = 12,
		ISO = 112,
		EuropeDefaultPlusMilliseconds = 113,
		TimeOnlyPlusMilliseconds = 114,
		ODBCCanonical = 120,
		ODBCCanonicalPlusMilliseconds = 121,
		USWithAMPM = 22,
		ISO8601DateOnly = 23,
		ISO8601DateTime = 126,
		ISO8601DateTimeWithTimeZone = 127,
		HijriFullMonth = 130,
		Hijri = 131
	}
}
