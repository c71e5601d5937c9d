/*
 * Models the NAME = VALUE entries of an index's option list. IndexOption builds the text from a
 * fixed option name and a value that each subclass supplies, and IndexOptionOnOff supplies ON or
 * OFF. Each static class below pairs one option name with On and Off factories, so callers write
 * PadIndex.On(); the option constructors are internal.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
	/// <summary>
	/// SQL and Children are virtual, so a subclass may replace either; by default an option is a
	/// leaf with no children.
	/// </summary>
	public abstract class IndexOption : ISQLElement
	{
		protected readonly string _optionName;

		protected IndexOption(string optionName)
		{
			_optionName = optionName;
		}

		/// <summary>
		/// An option named ONLINE whose value is ON renders as "ONLINE = ON".
		/// </summary>
		public virtual string SQL => _optionName + " = " + OptionValue;

		protected abstract string OptionValue { get; }
		public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}

	public class IndexOptionOnOff : IndexOption
	{
		#region Fields

		private readonly bool _isOn;

		#endregion

		#region Constructors and Destructors

		internal IndexOptionOnOff(string optionName, bool on) : base(optionName)
		{
			_isOn = on;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The flag is fixed at construction; On and Off create separate instances rather than
		/// toggling one.
		/// </summary>
		protected override string OptionValue => _isOn ? "ON" : "OFF";
		#endregion
	}

	public static class PadIndex
	{
		#region Methods

		/// <summary>
		/// PadIndex.On().SQL gives "PAD_INDEX = ON" and Off() gives "PAD_INDEX = OFF"; each call
		/// creates a new option.
		/// </summary>
		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		/// <summary>
		/// The option name is the only thing that differs between this class and the other On/Off
		/// factory classes in this file.
		/// </summary>
		private static string OptionName = "PAD_INDEX";

		#endregion
	}

	/// <summary>
	/// Same pattern: SortInTempDB.On() gives "SORT_IN_TEMPDB = ON".
	/// </summary>
	public static class SortInTempDB
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "SORT_IN_TEMPDB";

		#endregion
	}

	public static class IgnoreDupKey
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "IGNORE_DUP_KEY";

		#endregion
	}

	public static class StatisticsNoRecompute
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "STATISTICS_NORECOMPUTE";

		#endregion
	}

	public static class StatisticsIncremental
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "STATISTICS_INCREMENTAL";

		#endregion
	}

	public static class DropExisting
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "DROP_EXISTING";

		#endregion
	}

	public static class Online
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "ONLINE";

		#endregion
	}

	public static class Resumable
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "RESUMABLE";

		#endregion
	}

	public static class AllowRowLocks
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "ALLOW_ROW_LOCKS";

		#endregion
	}

	public static class AllowPageLocks
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		private static string OptionName = "ALLOW_PAGE_LOCKS";

		#endregion
	}

	public static class OptimizeForSequentialKey
	{
		#region Methods

		public static IndexOptionOnOff On() => new IndexOptionOnOff(OptionName, true);

		public static IndexOptionOnOff Off() => new IndexOptionOnOff(OptionName, false);

		#endregion

		#region Constants

		/// <summary>
		/// The name is written into the SQL exactly as spelled here.
		/// </summary>
		private static string OptionName = "OPTIMIZE_FOR_SEQUENTIAL_KEY";

		#endregion
	}
}
