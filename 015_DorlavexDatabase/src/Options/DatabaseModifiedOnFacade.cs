/*
 * Keeps the "ModifiedOn" option as a nullable date, stored as text in one fixed invariant format.
 * A null date writes NULL, and a missing or unparsable value reads as null.
 */
using System;
using System.Globalization;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Options
{
	public class DatabaseModifiedOnFacade : AbstractDatabaseOptionFacade<DateTime?>
	{
		public DatabaseModifiedOnFacade(IWrappedDBConnection connectionToDatabase)
			: base(connectionToDatabase) { }

		public const string DATABASE_MODIFIED_ON_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

		protected override string OptionKey { get { return "ModifiedOn"; } }

		/// <summary>
		/// Text in any other layout, such as with fractional seconds or a "T" separator, returns
		/// null instead of throwing, so GetValue never raises a conversion exception for this
		/// option.
		/// </summary>
		private static DateTime? ConvertValueToNullableDateTime(string value)
		{
			if (value == null)
			{
				return null;
			}

			DateTime convertedValue;
			if (!DateTime.TryParseExact(
				value,
				DATABASE_MODIFIED_ON_DATE_FORMAT,
				CultureInfo.InvariantCulture,
				DateTimeStyles.None,
				out convertedValue))
			{
				return null;
			}

			return convertedValue;
		}

		protected override DateTime? ConvertValueFromString(string value)
		{
			return ConvertValueToNullableDateTime(value);
		}

		protected override string ConvertValueToString(DateTime? value)
		{
			if (!value.HasValue)
			{
				return null;
			}
			// Formats with the invariant culture, as the value is parsed, so the calendar and the
			// time separator don't follow the current culture.
			return value.Value.ToString(DATABASE_MODIFIED_ON_DATE_FORMAT, CultureInfo.InvariantCulture);
		}
	}
}
