/*
 * Shared base for the index builder stages, holding the name, flags, table, columns and options as
 * readonly fields that subclasses read to build the next stage. The constructor refuses a unique
 * column store index and copies the column and option sequences into lists of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
	public abstract partial class IndexDefinitionCore : ISQLElement
	{
		#region Public Constructors and Destructors

		protected IndexDefinitionCore(
			Identifier name,
			bool useColumnStorage,
			bool unique,
			bool clustered,
			Maybe<Table> table,
			IEnumerable<OrderedIdentifier> columns,
			IEnumerable<IndexOption> options)
		{
			// Breaking this rule throws ArgumentException with the text of
			// ConstraintsNotAllowedWithColumnStorage instead of returning an Error.
			if (useColumnStorage && unique)
			{
				throw new ArgumentException(ConstraintsNotAllowedWithColumnStorage.Message);
			}

			_name = name;
			_useColumnStorage = useColumnStorage;
			_unique = unique;
			_clustered = clustered;
			_table = table;
			_columns = columns.ToList();
			_options = options.ToList();
		}

		#endregion

		#region Properties

		internal static Error ConstraintsNotAllowedWithColumnStorage => new Error("Column store indexes cannot have constraints.");

		#endregion

		#region Methods

		private string GetColumnListSQL()
		{
			if (!_columns.Any()) return string.Empty;

			// Up to three columns stay on one line, so a and b give "( a, b )"; four or more are
			// split with CRLF after each comma, and the joined list goes through
			// IndentIfMultiLine. An empty column list yields an empty string rather than "()".
			string delimiter = _columns.Count() > 3 ? "\r\n" : " ";
			string columnNames = string.Join("," + delimiter, _columns.Select(c => c.SQL));

			return "(" + delimiter + columnNames.IndentIfMultiLine() + delimiter + ")";
		}

		internal static Error TableMustExist => new Error("Create index statement must have a table reference.");

		public override string ToString() => ToSQLOrError();

		#endregion

		#region Protected Properties

		protected readonly Identifier _name;
		protected readonly bool _useColumnStorage;
		protected readonly bool _unique;
		protected readonly bool _clustered;
		protected readonly Maybe<Table> _table;
		protected readonly List<OrderedIdentifier> _columns;
		protected readonly List<IndexOption> _options;

		#endregion

		public IEnumerable<ISQLElement> Children
		{
			get
			{
				// Columns come before options in the child order.
				return _columns.AsEnumerable<ISQLElement>()
				.Concat(_options.AsEnumerable<ISQLElement>());
			}
		}
	}

	public static class IndexDefinitionCoreResultExtensions
	{
		/// <summary>
		/// A failed result renders as text starting with "-- SQL Error: ", which is a SQL comment,
		/// so turning a failed build into text throws nothing.
		/// </summary>
		public static string ToSQLOrError<T>(this IResult<T, Error> result) where T : IndexDefinitionCore =>
			result.IsFailure
				? "-- SQL Error: " + result.Error.Message
				: result.Value.ToSQLOrError();
	}
}
