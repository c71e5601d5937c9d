using System;

namespace Dorlavex.Constants.ETL
{
	public static class Extensions
	{
		/// <summary>
		/// Use of ToString for Enum is inconsistent across languages due to the language's literal of enums (C# vs Js+Ts) so this extension to help C# apps to provide a consistent payload.
		/// </summary>
		public static string ToStringLower(this DataCompressionType dataCompressionType)
		{
			// Lower-cases the enum name so the payload matches the lower-case form used by JS/TS
			// clients, e.g. a member Gzip gives "gzip".
			return dataCompressionType.ToString().ToLower();
		}
	}
}
