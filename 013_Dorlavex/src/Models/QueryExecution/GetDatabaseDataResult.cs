/*
 * Handles a request for table data from one database and always answers with a DatabaseDataResult,
 * never a thrown exception. It finds the database by ID, resolves the run-as user, checks
 * authorisation, copies the level, filter, sort and paging options into a TableRequest and runs
 * the request through the query handler delegate. A successful table result is converted. A
 * missing database, a refused user or a reported failure becomes a DatabaseDataErrorResult. Any
 * exception, including those thrown inside the method, is caught and returned as an InternalError
 * result that carries the exception message.
 */
using System.Collections.Generic;
using System.Linq;

using Dorlavex.Controllers.API.Databases.Query;
using Dorlavex.Models.Master;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;

using Shared.CQS;

namespace Dorlavex.Models.QueryExecution
{
    public class GetDatabaseDataResultQuery : IQuery<DatabaseDataResult>
    {
        public int DatabaseID { get; set; }
        public int? Level { get; set; }
        public Dictionary<int, string> LevelFilters { get; set; }
        public QueryXml Query { get; set; }
        public bool UseCustomSortOrder { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public string RunAs { get; set; }
        public bool NoCache { get; set; }
        public bool IncludeRawValues { get; set; }
    }

    public class GetDatabaseDataResultQueryHandler : IQueryHandler<GetDatabaseDataResultQuery, DatabaseDataResult>
    {
        /// <summary>
        /// When no handler delegate is supplied, a DynamicQueryHandler is created with a new
        /// UrlHelper; supplying one replaces how queries are run without changing the result
        /// mapping.
        /// </summary>
        public GetDatabaseDataResultQueryHandler(AppContext appContext, DorlavexMaster master, System.Func<AppContext, DorlavexMaster, QueryXml, int, TableRequest, string, bool, AbstractQueryHandler> queryHandler = null)
        {
            AppContext = appContext;
            Master = master;
            QueryHandler = queryHandler ?? ((AppContext appContextParam, DorlavexMaster masterParam, QueryXml query, int databaseID, TableRequest tableRequest, string runAs, bool includeRawValues) => new DynamicQueryHandler(appContextParam, masterParam, new System.Web.Mvc.UrlHelper(), query, databaseID, tableRequest, runAs, includeRawValues));
        }

        public AppContext AppContext { get; set; }
        public DorlavexMaster Master { get; set; }
        public System.Func<AppContext, DorlavexMaster, QueryXml, int, TableRequest, string, bool, AbstractQueryHandler> QueryHandler { get; set; }

        public DatabaseDataResult Handle(GetDatabaseDataResultQuery query)
        {
            try
            {
                // FirstOrDefault returns null for an unknown ID, which leads to the
                // DatabaseDoesNotExist result below.
                var database = this.Master.Databases.FirstOrDefault(db => db.ID == query.DatabaseID);
                // An empty RunAs means the current master user; otherwise usernames are compared
                // trimmed and lower-cased, so " Bob" matches "bob". No match gives null, and two
                // matches make SingleOrDefault throw, which the catch turns into an InternalError
                // result.
                var user = string.IsNullOrEmpty(query.RunAs) ? this.Master.User : this.Master.Users.SingleOrDefault(u => u.Username.Trim().ToLower() == query.RunAs.Trim().ToLower());
                if (database != null)
                {
                    if (database.IsAuthorised(user))
                    {
                        TableRequest tableRequest = new TableRequest
                        {
                            level = query.Level,
                            levelFilters = query.LevelFilters,
                            useCustomSortOrder = query.UseCustomSortOrder,
                            skip = query.Skip,
                            take = query.Take,
                            noCache = query.NoCache
                        };
                        // The delegate receives the raw RunAs string, not the user resolved above,
                        // so that user is used here only for the authorisation check.
                        var queryHandler = QueryHandler(AppContext, Master, query.Query, query.DatabaseID, tableRequest, query.RunAs, query.IncludeRawValues);

                        if (queryHandler.Result.Succeeded)
                        {
                            // Only a TableResult is accepted; any other successful payload throws,
                            // and the catch returns its message as an InternalError.
                            if (queryHandler.Result.Result is TableResult tableResult)
                            {
                                return DatabaseDataResult.FromTableResult(tableResult);
                            }
                            else
                            {
                                throw new System.Exception("Invalid query. A geo-coding query is not supported.");
                            }
                        }
                        else if (queryHandler.Result.Result is Dictionary<string, string> errorMessage)
                        {
                            // Both keys are read directly, so a dictionary missing "Exception" or
                            // "InnerException" throws KeyNotFoundException and ends as an
                            // InternalError. In this result ErrorReason holds the inner exception
                            // text rather than a DatabaseDataErrorReason name.
                            return new DatabaseDataErrorResult
                            {
                                Message = errorMessage["Exception"],
                                ErrorReason = errorMessage["InnerException"]
                            };
                        }
                        else
                        {
                            // A failed result whose payload is not a string dictionary carries no
                            // message, so a generic one is thrown and then reported as an
                            // InternalError.
                            throw new System.Exception("Query failed.");
                        }
                    }
                    else
                    {
                        return new DatabaseDataErrorResult
                        {
                            ErrorReason = DatabaseDataErrorReason.DatabaseNotAuthorized.ToString(),
                            Message = MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase
                        };
                    }
                }
                else
                {
                    return new DatabaseDataErrorResult
                    {
                        ErrorReason = DatabaseDataErrorReason.DatabaseDoesNotExist.ToString(),
                        Message = MultiLingual.LanguageResources.Language.DatabaseDoesNotExist
                    };
                }
            }
            catch (System.Exception e)
            {
                // Only the exception message is returned; the stack trace and inner exception are
                // dropped.
                return new DatabaseDataErrorResult
                {
                    ErrorReason = DatabaseDataErrorReason.InternalError.ToString(),
                    Message = e.Message
                };
            }
        }
    }
}
