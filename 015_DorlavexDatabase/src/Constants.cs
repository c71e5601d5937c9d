namespace Dorlavex.Database
{
	public class Constants
	{
		/// <summary>
		/// Number format for generated count measures: thousands separators and no decimals.
		/// </summary>
		public const string CountMeasureFormatting = "#,##";

		public static class InternalLinkPrefixes
		{
			public const string DASHBOARD = "dashboard:";
			public const string DATABASE = "database:";
			public const string FAVOURITE = "favourite:";
			public const string DORLAVEX = "dorlavex:";
		}

		/// <summary>
		/// Numeric values are part of the contract; do not renumber them.
		/// </summary>
		public enum OffsetType
		{
			Standard = 0,
			MostRecent = 1,
			SecondMostRecent = 2,
			FirstDay = 3,
			LastDay = 4,
			MatchToday = 5,
			MatchYesterday = 6
		}

		public static class Properties
		{
			public const string CODE_PROPERTY_NAME = "Code";
		}

		/// <summary>
		/// Parsed from the numeric IndexingType option, so the values must stay stable.
		/// </summary>
		public enum SummaryType
		{
			Adaptive = 0,
			Columnstore = 1,
			None = 2,

			// Other names the build code uses: the spellings of Columnstore, then the view and
			// table kinds it compares against.
			ColStore = Columnstore,
			ColumnStore = Columnstore,
			Full = 3,
			Quanta,
			Quantum,
			Transaction,
			Basic,
			Index,
			Table,
			NORMAL,
			Contents
		}
	}
}
