/*
 * Renders a table option as "NAME = VALUE" SQL, with subclasses supplying only the value text. The
 * data-compression option gets its value from a private enum, and static factories are the only
 * public way to build it. Options report no children, so tree walks stop at them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
	public abstract class TableOption : ISQLElement
	{
		protected readonly string _optionName;

		protected abstract string OptionValue { get; }

		protected TableOption(string optionName)
		{
			_optionName = optionName;
		}

		public virtual string SQL => _optionName + " = " + OptionValue;

		public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}

	public class TableDataCompression : TableOption
	{
		private readonly TableDataCompressionType _type;

		internal enum TableDataCompressionType
		{
			None,
			Row,
			Page
		}

		/// <summary>
		/// Static so it can be passed to the base constructor, where instance members are not yet
		/// available.
		/// </summary>
		protected static string OptionName => "DATA_COMPRESSION";

		internal TableDataCompression(TableDataCompressionType type) : base(OptionName)
		{
			_type = type;
		}

		public static TableDataCompression None() => new TableDataCompression(TableDataCompressionType.None);
		public static TableDataCompression Row() => new TableDataCompression(TableDataCompressionType.Row);
		public static TableDataCompression Page() => new TableDataCompression(TableDataCompressionType.Page);

		/// <summary>
		/// The "G" format gives the member name, so Page becomes "PAGE" and the full SQL reads
		/// "DATA_COMPRESSION = PAGE".
		/// </summary>
		protected override string OptionValue => $"{_type:G}".ToUpperInvariant();
	}
}
