/*
 * Emits the fixed GETDATE() call, which takes no arguments or child expressions.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class GetDateFunction : DateAndTimeFunction
    {
        public override string SQL => "GETDATE()";
    }
}
