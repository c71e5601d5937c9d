/*
 * Turns a SQL string into an IQueryPlan whose content is XML.
 */
namespace Dorlavex.Master.Helpers.QueryPlan
{
    public interface IQueryPlanner
    {
        IQueryPlan Plan(string sql);
    }
}
