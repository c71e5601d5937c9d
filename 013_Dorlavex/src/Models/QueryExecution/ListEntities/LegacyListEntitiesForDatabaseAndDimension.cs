/*
 * Serves a dimension's entity list for one database from a cache keyed by database ID and
 * dimension. On a miss it builds the user's default query and rewrites it into a Search over Code
 * and possibly a second property. It then runs the query with the system timeout, converts the
 * rows to entities and stores them. Filtering and the cap are applied afterwards on every call.
 * That keeps the cached list complete, so it can serve any filter or limit.
 */
using System;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.Query.ListEntities;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    [Obsolete("Only used to serve entity lists for Rebates/Dorlavex Advanced Search, use ListEntitiesForDatabaseAndDimension instead for new use cases.")]
    public class LegacyListEntitiesForDatabaseAndDimension : IQueryHandler<LegacyListEntitiesForDatabaseAndDimensionQuery, LegacyListEntitiesResult>
    {
        public LegacyListEntitiesForDatabaseAndDimension(AppContext appContext)
        {
            AppContext = appContext;
        }

        AppContext AppContext { get; }

        public LegacyListEntitiesResult Handle(LegacyListEntitiesForDatabaseAndDimensionQuery query)
        {
            var listEntities = AppContext.Cache.DatabaseEntitiesCache.RetrieveValues(query.DatabaseID, query.Dimension);

            // A null return means nothing is cached yet for this database and dimension.
            if (listEntities == null)
            {
                var userDatabase = query.UserDatabase;
                var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
                var userMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

                var queryXml = userDatabase.GetDefaultQuery(databaseMetadata,  userMetadata);

                // The same property list shapes the query columns and, later, the sort and display
                // format, so both steps must receive it.
                var propertyToUse = GetPropertiesToUseForListingEntities.Get(query.Dimension, databaseMetadata);

                ConvertQueryToListEntities.Convert(queryXml, query.Dimension, propertyToUse);

                var databaseQuery = new DatabaseQuery(
                    AppContext.Master.Query.QueryService, 
                    queryXml, 
                    query.DatabaseID, 
                    databaseMetadata
                );

                // Process has to run before Result is read, since the conversion below reads
                // Result.Main.
                databaseQuery.Process(AppContext.Master.SystemSettingsRepository.Timeout);
                listEntities = ConvertQueryResultToListOfEntities.Convert(databaseQuery.Result, propertyToUse);

                // The unfiltered list is stored, so later calls with a different filter reuse it.
                AppContext.Cache.DatabaseEntitiesCache.StoreValues(listEntities, query.DatabaseID, query.Dimension);
            }


            //Limits are applied at the end to allow us to cache the results correctly
            var listEntitiesResult = GenerateListEntitiesResult.Generate(listEntities, query);
            return listEntitiesResult;
        }
    }
}
