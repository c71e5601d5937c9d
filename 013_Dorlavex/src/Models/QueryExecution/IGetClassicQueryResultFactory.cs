/*
 * Supplies IGetClassicQueryResult handlers through a parameterless Create.
 */
namespace Dorlavex.Models.QueryExecution
{
    public interface IGetClassicQueryResultFactory
    {
        IGetClassicQueryResult Create();
    }
}
