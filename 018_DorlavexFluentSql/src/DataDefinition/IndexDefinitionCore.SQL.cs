using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.DataDefinition
{
	/*  From BOL *

	CREATE [ UNIQUE ] [ CLUSTERED | NONCLUSTERED ] [ COLUMNSTORE ] INDEX index_name
		ON <object> ( column [ ASC | DESC ] [ ,...n ] )
		[ WITH ( <relational_index_option> [ ,...n ] ) ]

	*/
	public abstract partial class IndexDefinitionCore
	{
		public string SQL
		{
			get
			{
				Maybe<string> options;
				// With no options the WITH clause is left out, as for tables.
				if (_options.Count == 0)
					options = Maybe<string>.None;
				else
					options = "WITH (" + string.Join(", ", _options.Select(o => o.SQL)) + ")";

				var kind = new List<Maybe<string>>
				{
					"CREATE",
					_unique ? "UNIQUE" : Maybe<string>.None,
					_clustered ? "CLUSTERED" : "NONCLUSTERED",
					_useColumnStorage ? "COLUMNSTORE" : Maybe<string>.None,
					"INDEX " + _name.SQL
				}.Choose();

				var sql = new List<Maybe<string>>
				{
					string.Join(" ", kind),
					_table.Map(t => "ON " + t.QualifiedName),
					GetColumnListSQL(),
				}.Choose().Where(s => s.Length > 0);

				var statement = string.Join(" ", sql);
				return options.HasValue ? statement + " \r\n" + options.Value : statement;
			}
		}

		/// <summary>
		/// An index without a table is reported as an error comment; otherwise the statement ends
		/// with a semicolon, which SQL never has.
		/// </summary>
		public string ToSQLOrError()
		{
			if (_table.HasNoValue)
				return "-- SQL Error: " + TableMustExist.Message;

			return SQL + ";";
		}
	}
}
