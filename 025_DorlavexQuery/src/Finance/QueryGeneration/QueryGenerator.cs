/*
 * Runs a finance generator over a query and wraps the result with a new Guid and a level of parent
 * level count plus one, so two parent levels give level 3.
 */
using System;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.Extensions;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public class QueryGenerator : IQueryGenerator
    {
        public DatabaseQuery CreateDatabaseQuery<T>(T generator, QueryXml queryXml) where T : FinanceQueryGeneratorBase
        {
            var subQuery = generator.GenerateFrom(queryXml);
            return new DatabaseQuery
            {
                ID = Guid.NewGuid(),
                Level = subQuery.View.Levels.Count + 1,
                QueryXml = subQuery
            };
        }

        /// <summary>
        /// Mode is typeof(T).Name, the compile-time type argument, so it names the concrete
        /// generator only when the argument is passed with that static type.
        /// </summary>
        public Dorlavex.Query.InternalResult.AdditionalQuery CreateAdditionalQuery<T>(T generator, QueryXml queryXml) where T : FinanceQueryGeneratorBase
        {
            var subQuery = generator.GenerateFrom(queryXml);
            return new Dorlavex.Query.InternalResult.AdditionalQuery
            {
                ID = Guid.NewGuid(),
                Level = subQuery.View.Levels.Count + 1,
                Mode = typeof(T).Name,
                QueryXml = subQuery
            };
        }
    }
}
