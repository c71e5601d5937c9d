namespace Dorlavex.Constants
{
	public static class Generated
	{
		/// <summary>
		/// Fixed at build time, not computed at run time.
		/// </summary>
		public const string BUILD_YEAR_STRING = "2024";
		public const string BRAND_NAME = "Dorlavex";
		public const string COPYRIGHT = "© Dorlavex Software";
		public const string CORE_NAME = "Dorlavex";
		public const string CORE_SHORT_NAME = "Dorlavex";
		public const string CORE_VERSION = "24.2.5.1";
	}
}
