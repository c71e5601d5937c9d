/*
 * Keeps the "PostBuildModifiedOn" option as a nullable date in the same invariant layout as
 * ModifiedOn.
 */
using System;
using System.Globalization;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Options
{
	public class DatabasePostBuildModifiedOnFacade : AbstractDatabaseOptionFacade<DateTime?>
	{
		public DatabasePostBuildModifiedOnFacade(IWrappedDBConnection connectionToDatabase)
			: base(connectionToDatabase) { }

		public const string DATABASE_POST_BUILD_MODIFIED_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

		protected override string OptionKey { get { return "PostBuildModifiedOn"; } }
		

		/// <summary>
		/// Public and static so that DatabaseMetadata can parse its in-memory Options copy without
		/// a connection. Text not in the exact format returns null.
		/// </summary>
		public static DateTime? ConvertValueToNullableDateTime(string value)
		{
			if (value == null)
				return null;

			DateTime convertedValue;
			if (!DateTime.TryParseExact(
				value,
				DATABASE_POST_BUILD_MODIFIED_DATE_FORMAT,
				CultureInfo.InvariantCulture,
				DateTimeStyles.None,
				out convertedValue
			)) 
				return null;

			return convertedValue;
		}

		protected override DateTime? ConvertValueFromString(string value)
		{
			return ConvertValueToNullableDateTime(value);
		}
		protected override string ConvertValueToString(DateTime? value)
		{
			if (!value.HasValue)
				return null;

			return value.Value.ToString(DATABASE_POST_BUILD_MODIFIED_DATE_FORMAT, CultureInfo.InvariantCulture);
		}
	}
}
