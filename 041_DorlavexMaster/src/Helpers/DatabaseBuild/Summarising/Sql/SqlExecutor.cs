/*
 * Runs SQL by passing the text to the action given at construction, so what execution does and any
 * exception it throws come from that action.
 */
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    public class SqlExecutor : ISqlExecutor
    {
        public SqlExecutor(Action<string> execute)
        {
            ExecuteAction = execute;
        }

        private Action<string> ExecuteAction { get; }

        public void Execute(string sql)
        {
            ExecuteAction(sql);
        }
    }
}
