/*
 * Runs one SQL string and returns nothing to the caller.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    public interface ISqlExecutor
    {
        void Execute(string sql);
    }
}
