/*
 * Provides index options whose value is a number, plus DATA_COMPRESSION, whose value is a keyword.
 * IndexOptionInteger renders the int it was given. The static classes offer EqualTo factories,
 * some accepting a TimeSpan or Units.Percentage and turning it into a whole number first.
 * IndexDataCompression maps its enum to the keyword.
 */
namespace Dorlavex.FluentSql.DataDefinition
{
	public class IndexOptionInteger : IndexOption
	{
		#region Fields

		readonly int _value;

		#endregion

		#region Constructors and Destructors

		internal IndexOptionInteger(string optionName, int value) : base(optionName)
		{
			_value = value;
		}

		#endregion

		#region Properties

		/// <summary>
		/// No range check is made, so FillFactor.EqualTo(150) renders "FILLFACTOR = 150".
		/// </summary>
		protected override string OptionValue => _value.ToString();
		#endregion
	}

	public static class FillFactor
	{
		#region Methods

		public static IndexOptionInteger EqualTo(int fillFactorPercentage) => new IndexOptionInteger(OptionName, fillFactorPercentage);

		/// <summary>
		/// The percentage's Value is cast to int, so only its whole part reaches the SQL.
		/// </summary>
		public static IndexOptionInteger EqualTo(Units.Percentage fillFactor) => new IndexOptionInteger(OptionName, (int)fillFactor.Value);

		#endregion

		#region Constants

		public static string OptionName = "FILLFACTOR";

		#endregion
	}

	public static class MaxDuration
	{
		#region Methods

		public static IndexOptionInteger EqualTo(int durationInMinutes) => new IndexOptionInteger(OptionName, durationInMinutes);

		/// <summary>
		/// TotalMinutes is floored before the cast, so 90 minutes 30 seconds gives 90 and 59
		/// seconds gives 0; a negative span of half a minute gives -1.
		/// </summary>
		public static IndexOptionInteger EqualTo(System.TimeSpan duration) => new IndexOptionInteger(OptionName, (int)System.Math.Floor(duration.TotalMinutes));

		#endregion

		#region Constants

		public static string OptionName = "MAX_DURATION";

		#endregion
	}

	public static class CompressionDelay
	{
		#region Methods

		public static IndexOptionInteger EqualTo(int durationInMinutes) => new IndexOptionInteger(OptionName, durationInMinutes);

		/// <summary>
		/// Converts a TimeSpan the same way as MaxDuration.
		/// </summary>
		public static IndexOptionInteger EqualTo(System.TimeSpan duration) => new IndexOptionInteger(OptionName, (int)System.Math.Floor(duration.TotalMinutes));

		#endregion

		#region Constants

		public static string OptionName = "COMPRESSION_DELAY";

		#endregion
	}

	public static class MaxDOP
	{
		#region Methods

		/// <summary>
		/// The count is written as given; zero and negative values are not rejected here.
		/// </summary>
		public static IndexOptionInteger EqualTo(int processorCount) => new IndexOptionInteger(OptionName, processorCount);

		#endregion

		#region Constants

		public static string OptionName = "MAXDOP";

		#endregion
	}

	public class IndexDataCompression : IndexOption
	{
		#region Enums

		internal enum IndexDataCompressionType
		{
			None,
			Row,
			Page,
			ColumnStore,
			ColumnStoreArchive
		}

		#endregion

		#region Properties

		protected static string OptionName => "DATA_COMPRESSION";

		#endregion

		#region Fields

		readonly IndexDataCompressionType _type;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// The option name is always DATA_COMPRESSION and only the type varies.
		/// </summary>
		internal IndexDataCompression(IndexDataCompressionType type) : base(OptionName)
		{
			_type = type;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Page() renders "DATA_COMPRESSION = PAGE" and ColumnStore() renders "DATA_COMPRESSION =
		/// COLUMNSTORE".
		/// </summary>
		public static IndexDataCompression None() => new IndexDataCompression(IndexDataCompressionType.None);

		public static IndexDataCompression Row() => new IndexDataCompression(IndexDataCompressionType.Row);

		public static IndexDataCompression Page() => new IndexDataCompression(IndexDataCompressionType.Page);

		public static IndexDataCompression ColumnStore() => new IndexDataCompression(IndexDataCompressionType.ColumnStore);

		public static IndexDataCompression ColumnStoreArchive() => new IndexDataCompression(IndexDataCompressionType.ColumnStoreArchive);
		/// <summary>
		/// The enum member name is upper-cased, except that ColumnStoreArchive renders as
		/// COLUMNSTORE_ARCHIVE; renaming a member changes the SQL produced.
		/// </summary>
		protected override string OptionValue => _type == IndexDataCompressionType.ColumnStoreArchive ? "COLUMNSTORE_ARCHIVE" : _type.ToString("G").ToUpperInvariant();
		#endregion
	}
}
