/*
 * Named date-time styles with explicit numbers; each WithCentury member is its base value plus
 * 100, for example US 1 and USWithCentury 101.
 */
namespace Dorlavex.Master.Models.Project
{
    public enum DateTimeStyle
	{
		Default = 0,
		US = 1,
		USWithCentury = 101,
		ANSI = 2,
		ANSIWithCentury = 102,
		BritishOrFrench = 3,
		BritishOrFrenchWithCentury = 103,
		German = 4,
		GermanWithCentury = 104,
		Italian = 5,
		ItalianWithCentury = 105,
		Canada = 6,
		CanadaWithCentury = 106,
		USA = 10,
		USAWithCentury = 110,
		Japan = 11,
		JapanWithCentury = 111,
		ISO = 12,
		ISOWithCentury = 112,
		ODBCCanonical = 20,
		ODBCCanonicalWithMilliseconds = 21,
		ISO8601 = 126,
		ISO8601WithTimezone = 127
	}
}
