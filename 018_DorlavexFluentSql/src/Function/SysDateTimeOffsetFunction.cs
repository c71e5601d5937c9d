/*
 * Emits the fixed SYSDATETIMEOFFSET() call, which takes no arguments or child expressions.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class SysDateTimeOffsetFunction : DateAndTimeFunction
    {
        public override string SQL => "SYSDATETIMEOFFSET()";
    }
}
