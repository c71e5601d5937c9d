/*
 * Lifts the CTE-building steps onto a result that wraps a CTE collection, so a fluent chain can
 * keep going without unwrapping it by hand. Each step runs only when the incoming result is a
 * success. Map wraps the new definition in a result, while Bind lets the collection's own Select
 * supply the next result.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Query
{
    public static class CTECollectionResultExtensions
    {
        public static IResult<CTEDefinition, Error> With(this IResult<CTECollection, Error> result, Table table)
        {
            // An empty identifier array means the definition carries no explicit column list.
            return result.Map(r => new CTEDefinition(r, table, new Identifier[] { }));
        }

        public static IResult<CTEDefinition, Error> With(this IResult<CTECollection, Error> result, Table table, params Identifier[] columnNames)
        {
            return result.Map(r => new CTEDefinition(r, table, columnNames));
        }

        public static IResult<SelectStatementCore, Error> Select<T>(this IResult<CTECollection, Error> result, IResult<T, Error> selectStatement) where T : SelectStatementCore
        {
            return result.Bind(r => r.Select(selectStatement));
        }
    }
}
