/*
 * Wraps a column in the DAY function, rendered as DAY followed by the column in parentheses.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class DayFunction : Function
    {
        public DayFunction(Column operateOnColumn) : base(operateOnColumn)
        {
        }

        public override string FunctionName { get; } = "DAY";
    }
}
