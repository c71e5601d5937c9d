/*
 * Serves table data for a saved favourite query to callers reaching it through external access.
 * Handle loads the favourite, requires it to have an ExternalID and requires the submitted query
 * to match the stored one. It then impersonates the favourite's owner and builds a query handler
 * through the QueryHandler factory. That handler's Result becomes a DatabaseDataResult or a
 * DatabaseDataErrorResult, and any other outcome throws.
 */
using System;
using System.Collections.Generic;

using Dorlavex.Controllers.API.Databases.Query;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;

using Shared.CQS;

namespace Dorlavex.Models.QueryExecution
{
    public class GetDatabaseDataExternalFavouriteResultQueryHandler : IQueryHandler<GetDatabaseDataResultQuery, DatabaseDataResult>
    {
        /// <summary>
        /// When no factory is passed, a DynamicQueryHandler is built with a fresh UrlHelper, null
        /// and false. Passing a factory swaps out the handler that runs the query.
        /// </summary>
        public GetDatabaseDataExternalFavouriteResultQueryHandler(AppContext appContext, DorlavexMaster master, IFavouriteContext favourites, Func<AppContext, DorlavexMaster, QueryXml, int, TableRequest, AbstractQueryHandler> queryHandler = null)
        {
            AppContext = appContext;
            Master = master;
            Favourites = favourites;
            QueryHandler = queryHandler ?? ((AppContext appContextParam, DorlavexMaster masterParam, QueryXml query, int databaseID, TableRequest tableRequest) => new DynamicQueryHandler(appContextParam, masterParam, new System.Web.Mvc.UrlHelper(), query, databaseID, tableRequest, null, false));
        }

        public AppContext AppContext { get; set; }
        public DorlavexMaster Master { get; set; }
        public IFavouriteContext Favourites { get; }
        public Func<AppContext, DorlavexMaster, QueryXml, int, TableRequest, AbstractQueryHandler> QueryHandler { get; set; }

        /// <summary>
        /// Any non-null ExternalID grants access, and nothing else on the entity is checked.
        /// </summary>
        bool IsExternalAccessAllowed(IExternalAccessible entity)
        {
            return (entity.ExternalID != null);
        }

        public DatabaseDataResult Handle(GetDatabaseDataResultQuery query)
        {
            var favourite = Favourites.GetByID(query.Query.Fave.ID, true, true);
            if (IsExternalAccessAllowed(favourite))
            {
                // Rejects a request whose query differs from the persisted favourite, so an
                // externally reachable favourite cannot be used to run an altered query.
                if (!Favourites.IsFavouriteQueryMatchPersistedFavourite(query.Query, favourite))
                {
                    throw new Exception(Language.UnauthorisedQueryModification);
                }
                var user = Favourites.GetOwner(favourite.ID);
                // Impersonating the favourite's owner must come before the factory call below,
                // which creates the handler whose Result is read.
                this.AppContext.Master.ImpersonateForQuery(user);
                TableRequest tableRequest = new TableRequest
                {
                    level = query.Level,
                    levelFilters = query.LevelFilters,
                    useCustomSortOrder = query.UseCustomSortOrder
                };
                var queryHandler = QueryHandler(this.AppContext, this.Master, query.Query, favourite.DatabaseID, tableRequest);

                // Only a successful result holding a TableResult is converted. A successful result
                // of any other type falls through to the checks below.
                if (queryHandler.Result.Succeeded)
                {
                    if (queryHandler.Result.Result is TableResult tableResult)
                    {
                        return DatabaseDataResult.FromTableResult(tableResult);
                    }
                }
                // A result holding a Dictionary<string, string> becomes an error result. The
                // Exception and InnerException keys are read with the indexer, so a missing key
                // throws KeyNotFoundException.
                if(queryHandler.Result.Result is Dictionary<string, string> errorMessage)
                {
                    return new DatabaseDataErrorResult
                    {
                        Message = errorMessage["Exception"],
                        ErrorReason = errorMessage["InnerException"]
                    };
                }

                // Reached when the result is neither a successful table nor an error dictionary.
                throw new System.Exception("Query failed.");
            }

            // Favourites without an ExternalID are refused before any owner lookup or query
            // handler is created.
            throw new Exception(Language.YouAreNotAuthorisedToViewThisFavourite);
        }
    }
}
