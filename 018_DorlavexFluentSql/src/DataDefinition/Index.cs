/*
 * Starts an index definition from a name. The Index builder carries the uniqueness and clustering
 * flags, and On attaches the table and ordered columns to produce an IndexDefinition. Unique,
 * Clustered and NonClustered each return a new Index, so a builder value is never changed in
 * place.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
	public class Index : IndexDefinitionCore
	{
		public static Index Create(string name) => new Index(Identifier.Create(name).Value);

		public static ColumnStoreIndex CreateColumnStore(string name) => new ColumnStoreIndex(Identifier.Create(name).Value);

		internal Index(Identifier name) : this(name, false, false) { }

		internal Index(Identifier name, bool unique, bool clustered) : base(
			name,
			false,
			unique,
			clustered,
			Maybe<Table>.None,
			new List<OrderedIdentifier>(),
			new List<IndexOption>())
		{ }

		public Index Unique() => new Index(_name, true, _clustered);

		public Index Clustered() => new Index(_name, _unique, true);

		public Index NonClustered() => new Index(_name, _unique, false);

		public IResult<IndexDefinition, Error> On(Table tableOrView, params OrderedIdentifier[] columns)
		{
			// Up to 32 columns are accepted and 33 or more give the TooManyColumns error; an empty
			// column list passes this check.
			if (columns.Length > 32)
			{
				return (Result<IndexDefinition, Error>)TooManyColumns;
			}
			return (Result<IndexDefinition, Error>)new IndexDefinition(_name, _unique, _clustered, tableOrView, columns);
		}

		internal static Error TooManyColumns => new Error("Composite indexes cannot have more than 32 columns.");
	}
}
