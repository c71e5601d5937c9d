/*
 * Appends AT TIME ZONE to a date expression and writes the zone name as a quoted SQL literal.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class AtTimeZoneFunction : DateExpressionFunction
    {
        private readonly string _timeZoneName;

        internal AtTimeZoneFunction(SQLExpression expression, string timeZoneName)
            : base(expression)
        {
            _timeZoneName = timeZoneName;
        }

        /// <summary>
        /// Doubling single quotes keeps the name inside one literal, so a'b becomes 'a''b'. A null
        /// name renders as the empty literal ''.
        /// </summary>
        public override string SQL => $"{_dateExpression.SQL} AT TIME ZONE '{_timeZoneName?.Replace("'", "''")}'";
    }
}
