/*
 * Emits the fixed SYSDATETIME() call, which takes no arguments or child expressions.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class SysDateTimeFunction : DateAndTimeFunction
    {
        public override string SQL => "SYSDATETIME()";
    }
}
