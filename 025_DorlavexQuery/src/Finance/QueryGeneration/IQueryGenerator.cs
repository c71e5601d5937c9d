using Dorlavex.Query.InternalResult;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    /// <summary>
    /// Turns a statement's query into the database query or additional query that a generator builds from it.
    /// </summary>
    public interface IQueryGenerator
    {
        DatabaseQuery CreateDatabaseQuery<T>(T generator, QueryXml queryXml) where T : FinanceQueryGeneratorBase;

        AdditionalQuery CreateAdditionalQuery<T>(T generator, QueryXml queryXml) where T : FinanceQueryGeneratorBase;
    }
}
