/*
 * Handles a classic query request object and returns its result object.
 */
namespace Dorlavex.Models.QueryExecution
{
    public interface IGetClassicQueryResult
    {
        GetClassicQueryResultResult Handle(GetClassicQueryResultQuery query);
    }
}
