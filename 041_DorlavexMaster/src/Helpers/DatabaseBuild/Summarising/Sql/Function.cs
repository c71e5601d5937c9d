/*
 * Base for single-column SQL functions: a subclass supplies only the name, and ToString renders
 * the name followed by the column in parentheses.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal abstract class Function
    {
        public Function(Column operateOnColumn)
        {
            OperateOnColumn = operateOnColumn;
        }

        public abstract string FunctionName { get; }

        protected Column OperateOnColumn { get; }

        public override string ToString() => $"{FunctionName}({OperateOnColumn})";
    }
}
