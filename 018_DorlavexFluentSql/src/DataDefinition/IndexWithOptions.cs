/*
 * Final index stage, carrying options. Unlike Index and IndexDefinition, its constructor takes
 * useColumnStorage and options from the caller, so the base constructor throws here if column
 * storage and unique are both set.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
	public class IndexWithOptions : IndexDefinitionCore
	{
		internal IndexWithOptions(Identifier name, bool useColumnStorage, bool unique, bool clustered, Maybe<Table> table, IEnumerable<OrderedIdentifier> columns, IEnumerable<IndexOption> options) : base(
			name,
			useColumnStorage,
			unique,
			clustered,
			table,
			columns,
			options)
		{ }
	}
}
