/*
 * Lets Identity be chained onto a result holding an integer column definition by forwarding it
 * through Bind.
 */
namespace Dorlavex.FluentSql.DataDefinition
{
    using CSharpFunctionalExtensions;

    using Dorlavex.FluentSql.Functional;

    public static class ColumnDefinitionIntegerResultExtensions
    {
        public static IResult<ColumnDefinition, Error> Identity(this IResult<ColumnDefinitionInteger, Error> result, int seed, int increment)
        {
            return result.Bind(r => r.Identity(seed, increment));
        }
    }
}
