/*
 * Starting point for a column store index. It holds a name and the clustered flag, with unique
 * fixed to false and no table, columns or options yet. Clustered and NonClustered return new
 * instances, and On turns the index into a ColumnStoreIndexDefinition bound to a table and
 * columns.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class ColumnStoreIndex : IndexDefinitionCore
    {
        public ColumnStoreIndex(Identifier name)
            : this(name, false)
        {
        }

        public ColumnStoreIndex(Identifier name, bool clustered) 
            : base(name, true, false, clustered, Maybe<Table>.None, new List<OrderedIdentifier>(), new List<IndexOption>())
        {
        }

        public ColumnStoreIndex Clustered()
        {
            return new ColumnStoreIndex(_name, true);
        }

        public ColumnStoreIndex NonClustered()
        {
            return new ColumnStoreIndex(_name, false);
        }

        public IResult<ColumnStoreIndexDefinition, Error> On(Table tableOrView, params Identifier[] columns)
        {
            // The 1024-column limit is checked only for nonclustered indexes. 1024 columns pass
            // and 1025 return TooManyColumns. A clustered index with 1025 columns is not rejected
            // here.
            if (!_clustered && columns.Length > 1024)
            {
                return (Result<ColumnStoreIndexDefinition, Error>)TooManyColumns;
            }

            return (Result<ColumnStoreIndexDefinition, Error>)new ColumnStoreIndexDefinition(_name, _unique, _clustered, tableOrView, columns);
        }

        internal static Error TooManyColumns => new Error("Nonclustered column store indexes cannot have more than 1024 columns.");
    }
}
