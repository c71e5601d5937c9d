/*
 * Exposes a query plan as its XML text only.
 */
namespace Dorlavex.Master.Helpers.QueryPlan
{
    public interface IQueryPlan
    {
        string Xml { get; }
    }
}
