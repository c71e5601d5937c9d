/*
 * Empty abstract SQLExpression subclass that MetadataFunction builds on; it adds no members.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public abstract class ScalarFunction : SQLExpression
    { }
}
