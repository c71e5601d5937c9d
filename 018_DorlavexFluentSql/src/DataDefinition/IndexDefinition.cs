/*
 * Holds an index that has a table and columns. With copies its name, flags, table and columns into
 * an IndexWithOptions together with the given options, always as a success and with column storage
 * off.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
	public class IndexDefinition : IndexDefinitionCore
	{
		internal IndexDefinition(Identifier name, bool unique, bool clustered, Maybe<Table> table, IEnumerable<OrderedIdentifier> columns) : base(
			name,
			false,
			unique,
			clustered,
			table,
			columns,
			new List<IndexOption>())
		{ }

		public IResult<IndexWithOptions, Error> With(params IndexOption[] options)
		{
			return (Result<IndexWithOptions, Error>)new IndexWithOptions(_name, false, _unique, _clustered, _table, _columns, options);
		}
	}
}
