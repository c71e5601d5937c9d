/*
 * Column store index bound to a table and a column list. With adds index options and produces an
 * IndexWithOptions, and the result extension lets With be chained after ColumnStoreIndex.On.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class ColumnStoreIndexDefinition : IndexDefinitionCore
    {
        /// <summary>
        /// Each column is wrapped as an OrderedIdentifier with no sort order. The option list
        /// starts empty until With supplies options.
        /// </summary>
        internal ColumnStoreIndexDefinition(Identifier name, bool unique, bool clustered, Maybe<Table> table, IEnumerable<Identifier> columns)
            : base(name, true, unique, clustered, table, columns.Select(c => new OrderedIdentifier(c, Maybe<SortOrder>.None)), new List<IndexOption>())
        {
        }

        public IResult<IndexWithOptions, Error> With(params IndexOption[] options)
        {
            return (Result<IndexWithOptions, Error>)new IndexWithOptions(_name, true, _unique, _clustered, _table, _columns, options);
        }
    }

    public static class ColumnStoreIndexDefinitionResultExtensions
    {
        public static IResult<IndexWithOptions, Error> With(this IResult<ColumnStoreIndexDefinition, Error> result, params IndexOption[] options)
        {
            return result.Bind(r => r.With(options));
        }
    }
}
