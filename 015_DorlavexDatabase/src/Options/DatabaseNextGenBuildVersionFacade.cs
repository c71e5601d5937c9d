/*
 * Keeps the "NextGenBuildVersion" option as Maybe<long>: a missing row reads as None, and None
 * writes NULL.
 */
using System.Globalization;
using CSharpFunctionalExtensions;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Options
{
	public class DatabaseNextGenBuildVersionFacade : AbstractDatabaseOptionFacade<Maybe<long>>
	{
		public DatabaseNextGenBuildVersionFacade(IWrappedDBConnection connectionToDatabase)
			: base(connectionToDatabase) { }

		protected override string OptionKey { get { return "NextGenBuildVersion"; } }

		/// <summary>
		/// Only a leading sign is allowed, so spaces or group separators throw, and GetValue wraps
		/// that in OptionValueConversionException.
		/// </summary>
		protected override Maybe<long> ConvertValueFromString(string value)
		{
			return value == null ?
				Maybe<long>.None :
				long.Parse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		protected override string ConvertValueToString(Maybe<long> value)
		{
			return value.Match(
				v => v.ToString(CultureInfo.InvariantCulture),
				() => null
			);
		}
	}
}
