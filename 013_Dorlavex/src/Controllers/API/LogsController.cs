/*
 * Serves the log viewer over api/logs. One endpoint lists a page of a chosen log kind and another
 * fetches one entry by id. Others return the distinct usernames or sync source names used as
 * filters, and a delete endpoint empties a whole log. Each action branches on a lower-cased type
 * string (audit, build, error, query, security, sync, subscription) and forwards to the matching
 * log context. Reads go through HandleMasterContextCall, which maps the contexts' not-authorised
 * and not-found exceptions to 401 and 404. List results carry the total count in response headers
 * and have long text fields shortened before return.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dorlavex.Controllers.API;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Models.Master;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/logs")]
    public class LogsController : LegacyBaseApiController
    {
        /// <summary>
        /// There is one context per log kind; Delete does not use them and works on the tables
        /// directly through a SQL connection.
        /// </summary>
        public LogsController(ILogSubscriptionContext logSubscription, ILogQueryContext logQuery,
            ILogSecurityContext logSecurity, ILogAuditContext logAuditContext, ILogErrorContext logErrorContext,
            ILogSyncContext logSyncContext, ILogBuildContext logBuildContext)
        {
            LogSubscription = logSubscription;
            LogQuery = logQuery;
            LogSecurity = logSecurity;
            LogError = logErrorContext;
            AuditLogger = logAuditContext;
            LogSync = logSyncContext;
            LogBuild = logBuildContext;
        }

        private ILogAuditContext AuditLogger { get; }
        private ILogBuildContext LogBuild { get; }
        private ILogSubscriptionContext LogSubscription { get; }
        private ILogQueryContext LogQuery { get; }
        private ILogSecurityContext LogSecurity { get; }
        private ILogErrorContext LogError { get; }
        private ILogSyncContext LogSync { get; }

        [LegacyExceptionFilter]
        [HttpDelete]
        [Route("")]
        public void Delete(string type)
        {
            // Only the Dorlavex staff user may clear logs; every other caller gets 401 before any
            // type check runs.
            if (!master.CurrentUserIsDorlavex)
                ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, Language.YouAreNotAuthorised);

            // A blank or whitespace-only type gets 400 before any connection is opened.
            if (string.IsNullOrWhiteSpace(type))
                ThrowExceptionWithMessage(HttpStatusCode.BadRequest, Language.ABadRequestWasSent);

            // The connection is opened before the type is matched, so an unknown type still opens
            // and disposes a connection before its 400.
            using (var connection = DorlavexMaster.SqlConnection())
            {
                // Matching is case-insensitive: "Audit" and "AUDIT" both reach the audit branch.
                switch (type?.ToLower() ?? "")
                {
                    case "audit":
                        // Truncate removes every row of the table with no filter; each table
                        // branch does the same for its own log.
                        connection.Run("truncate table LogAudit");
                        break;
                    case "build":
                        connection.Run("truncate table LogBuild");
                        break;
                    case "error":
                        connection.Run("truncate table LogError");
                        break;
                    case "query":
                        connection.Run("truncate table LogQuery");
                        break;
                    case "security":
                        connection.Run("truncate table LogSecurity");
                        break;
                    case "sync":
                        // For sync, stored sync config files and sync log files are purged before
                        // the LogSync table is emptied; if either purge throws, the table keeps
                        // its rows.
                        appContext.Master.Sources.PurgeAllSyncConfigFiles();
                        appContext.Master.Sources.PurgeAllSyncLogFilesS3();
                        connection.Run("truncate table LogSync");
                        break;
                    case "subscription":
                        connection.Run("truncate table LogSubscription");
                        break;
                    default:
                        ThrowExceptionWithMessage(HttpStatusCode.BadRequest, Language.UnknownLogType);
                        break;
                }
            }
        }

        [LegacyExceptionFilter]
        [HttpGet]
        [Route("")]
        public IEnumerable<object> Get([FromUri] ApiLogsRequest request)
        {
            // Paging fields are taken from the request through CopyProperties before any context
            // call.
            var pageRequest = new PageRequest();
            pageRequest.CopyProperties(request);

            // An unrecognised type falls to the default branch and throws NotImplementedException.
            switch (request.Type.ToLower())
            {
                case "audit":
                    // Audit, error and query logs filter by search text and username. Build and
                    // security take only search text, sync also takes the source name, and
                    // subscription searches a chosen column.
                    var auditLogs = HandleMasterContextCall(() =>
                        AuditLogger.GetAll(pageRequest, request.Search, request.Username));
                    // The header carries the full match count while the body holds only the
                    // current page.
                    AddEnumerableHeaders(auditLogs.TotalCount);
                    return auditLogs.Results;
                case "build":
                    var buildLogs = HandleMasterContextCall(() => LogBuild.GetAll(pageRequest, request.Search));
                    AddEnumerableHeaders(buildLogs.TotalCount);
                    return buildLogs.Results;
                case "error":
                    var errorLogs =
                        HandleMasterContextCall(() => LogError.GetAll(pageRequest, request.Search, request.Username));
                    AddEnumerableHeaders(errorLogs.TotalCount);
                    // Select is deferred, so the shortening runs only when the result is
                    // enumerated, which happens during serialisation of the response.
                    errorLogs.Results = errorLogs.Results.Select(log =>
                    {
                        log.Detail = log.Detail.Truncate(50);
                        return log;
                    });
                    return errorLogs.Results;
                case "query":
                    var queryLogs = HandleMasterContextCall(() =>
                        LogQuery.GetAll(pageRequest, request.Search, request.Username));
                    AddEnumerableHeaders(queryLogs.TotalCount);
                    queryLogs.Results = queryLogs.Results.Select(log =>
                    {
                        log.Selections = log.Selections.Truncate(50);
                        return log;
                    });
                    return queryLogs.Results;
                case "security":
                    var securityLogs = HandleMasterContextCall(() => LogSecurity.GetAll(pageRequest, request.Search));
                    AddEnumerableHeaders(securityLogs.TotalCount);
                    securityLogs.Results = securityLogs.Results.Select(log =>
                    {
                        // Security details get a limit of 100 where the other kinds' long fields
                        // get 50.
                        log.Detail = log.Detail.Truncate(100);
                        return log;
                    });
                    return securityLogs.Results;
                case "sync":
                    var syncLogs = HandleMasterContextCall(() =>
                        LogSync.GetAll(pageRequest, request.Search, request.Username, request.SourceName));
                    AddEnumerableHeaders(syncLogs.TotalCount);
                    syncLogs.Results = syncLogs.Results.Select(log =>
                    {
                        log.Error = log.Error.Truncate(50);
                        return log;
                    });
                    return syncLogs.Results;
                case "subscription":
                    // Subscription logs use Search instead of GetAll and also take the column the
                    // search text applies to.
                    var subscriptionLogs = HandleMasterContextCall(() =>
                        LogSubscription.Search(pageRequest, request.SearchColumn, request.Search,
                            request.Username));
                    AddEnumerableHeaders(subscriptionLogs.TotalCount);
                    subscriptionLogs.Results = subscriptionLogs.Results.Select(log =>
                    {
                        log.Error = log.Error.Truncate(50);
                        return log;
                    });
                    return subscriptionLogs.Results;

                default:
                    throw new NotImplementedException();
            }
        }

        [LegacyExceptionFilter]
        [HttpGet]
        [Route("")]
        public object Get(int id, string type)
        {
            // Build uses GetByIdOrThrow and the others use GetByID; a NotFoundException from any
            // context becomes 404 through HandleMasterContextCall.
            switch (type.ToLower())
            {
                case "audit":
                    return HandleMasterContextCall(() => AuditLogger.GetByID(id));
                case "build":
                    return HandleMasterContextCall(() => LogBuild.GetByIdOrThrow(id));
                case "error":
                    return HandleMasterContextCall(() => LogError.GetByID(id));
                case "query":
                    return HandleMasterContextCall(() => LogQuery.GetByID(id));
                case "security":
                    return HandleMasterContextCall(() => LogSecurity.GetByID(id));
                case "sync":
                    return HandleMasterContextCall(() => LogSync.GetByID(id));
                case "subscription":
                    return HandleMasterContextCall(() => LogSubscription.GetByID(id));

                default:
                    throw new NotImplementedException();
            }
        }

        [LegacyExceptionFilter]
        [HttpGet]
        [Route("usernames")]
        public IEnumerable<string> Usernames(string type)
        {
            // Only audit, error, query, sync and subscription offer username lists; build and
            // security throw ArgumentException, and unknown types throw NotImplementedException.
            switch (type.ToLower())
            {
                case "audit":
                    return HandleMasterContextCall(() => AuditLogger.UniqueUsernamesAndAdministrators());
                case "build":
                    throw new ArgumentException();
                case "error":
                    return HandleMasterContextCall(() => LogError.UniqueUsernames());
                case "query":
                    return HandleMasterContextCall(() => LogQuery.UniqueUsernames());
                case "security":
                    throw new ArgumentException();
                case "sync":
                    return HandleMasterContextCall(() => LogSync.UniqueUsernames());
                case "subscription":
                    return HandleMasterContextCall(() => LogSubscription.UniqueUsernames());

                default:
                    throw new NotImplementedException();
            }
        }

        [LegacyExceptionFilter]
        [HttpGet]
        [Route("sync-source-names")]
        public IEnumerable<string> SyncSourceNames()
        {
            // Returns the source names for the sync log filter, wrapped in the same exception
            // mapping as the other reads.
            return HandleMasterContextCall(() => LogSync.SortedUniqueSyncSourceNames());
        }

        /// <summary>
        /// Runs a context call and turns its domain exceptions into HTTP errors:
        /// NotAuthorisedException becomes 401 and NotFoundException becomes 404. Any other
        /// exception passes through unchanged.
        /// </summary>
        private T HandleMasterContextCall<T>(Func<T> action)
        {
            try
            {
                return action.Invoke();
            }
            catch (NotAuthorisedException)
            {
                ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, Language.YouAreNotAuthorised);
            }
            catch (NotFoundException)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, Language.NOT_FOUND);
            }

            // This line is reached only if ThrowExceptionWithMessage returns without throwing; the
            // caller then receives default(T), for example null for a reference result.
            return default;
        }
    }
}
