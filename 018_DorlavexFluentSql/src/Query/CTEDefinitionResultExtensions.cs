/*
 * Lets As be called directly on a result holding a CTE definition; Bind runs the definition's own
 * As only on success and passes its result on.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Query
{
    public static class CTEDefinitionResultExtensions
    {
        public static IResult<CTECollection, Error> As<T>(this IResult<CTEDefinition, Error> result, IResult<T, Error> queryExpression) where T : QueryExpression
        {
            return result.Bind(r => r.As(queryExpression));
        }
    }
}
