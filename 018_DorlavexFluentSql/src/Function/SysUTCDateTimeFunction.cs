/*
 * Emits the fixed SYSUTCDATETIME() call, which takes no arguments or child expressions.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class SysUTCDateTimeFunction : DateAndTimeFunction
    {
        public override string SQL => "SYSUTCDATETIME()";
    }
}
