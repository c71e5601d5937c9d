/*
 * Emits the fixed GETUTCDATE() call, which takes no arguments or child expressions.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class GetUTCDateFunction : DateAndTimeFunction
    {
        public override string SQL => "GETUTCDATE()";
    }
}
