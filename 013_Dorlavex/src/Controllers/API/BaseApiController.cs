/*
 * Base for the application's Web API controllers. Initialize opens a per-request AppContext and
 * points the JSON formatter at settings built from that context's global identifier lookup, and
 * Dispose releases the context with the controller. Derived actions then use the lookup helpers to
 * turn identifiers that arrive as ordinal ids, global ids or both into the form they need.
 * LookupGridRequestFilter walks a grid filter tree and rewrites the values of user-id columns.
 * Initialize must run before any lookup that reads AppContext.GlobalIdentifierLookup.
 */
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace Dorlavex.Controllers.API
{
    [DorlavexExceptionFilter]
    [Shared.Web.ActionFilters.OperationNamingAttribute]
    public class BaseApiController : ApiController
    {
        public const string CRM_API_PATH_PREFIX = "crm/api/";

        public const string REBATES_API_PATH_PREFIX = "rebates/api/";

        /// <summary>
        /// Filter column names whose values hold user ids. Each literal goes through
        /// LeadingUpperCharactersToLower, and LookupGridRequestFilter compares the result with
        /// Filter.Column exactly and case-sensitively.
        /// </summary>
        private static readonly string[] UserIdColumnNames = new[]
        {
            Shared.Extensions.StringExtensions.LeadingUpperCharactersToLower("CreatedByID"),
            Shared.Extensions.StringExtensions.LeadingUpperCharactersToLower("ModifiedByID"),
            Shared.Extensions.StringExtensions.LeadingUpperCharactersToLower("OwnerID")
        };

        protected AppContext AppContext { get; set; }

        public JsonSerializerSettings JsonSerializerSettings { get; internal set; }

        /// <summary>
        /// Writes through System.Web's HttpContext.Current rather than the Web API response object,
        /// so it only works when called on an ASP.NET request thread.
        /// </summary>
        protected static void AddEnumerableHeaders(int totalCount)
        {
            System.Web.HttpContext.Current.Response.AddHeader("X-Total-Count", totalCount.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            // AppContext is still null if Dispose runs before Initialize, which is why the call is
            // null-conditional.
            AppContext?.Dispose();
            base.Dispose(disposing);
        }

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            // The context has to exist before the next line, which reads its
            // GlobalIdentifierLookup to build the serializer settings.
            AppContext = AppContext.GetOrCreateFromCurrentHttpContext();
            // The formatter's settings are replaced with ones built by
            // GlobalIdentifierConverter.AsSerializerSettings from this request's lookup and the
            // standard settings, so request and response bodies go through that lookup.
            controllerContext.Configuration.Formatters.JsonFormatter.SerializerSettings = GlobalIdentifierConverter.AsSerializerSettings(AppContext.GlobalIdentifierLookup, StandardJsonSerializerSettings.Settings);
            // Keeps a reference to the same settings object, so an action that serializes by hand
            // matches the formatter.
            JsonSerializerSettings = controllerContext.Configuration.Formatters.JsonFormatter.SerializerSettings;
            base.Initialize(controllerContext);
        }

        protected DatabaseId LookupDatabaseOrdinalId(Identifier<DatabaseId, DatabaseGuid> databaseId)
        {
            // From JSON, the id can also be null so we need an extra check here:
            if (databaseId == null)
            {
                return DatabaseId.None;
            }

            // Resolves by case. An ordinal id is returned as is, a global id is mapped through the
            // database lookup, and an identifier that carries both returns its ordinal part
            // without any lookup.
            return databaseId.Match(
                ordinal => ordinal.Value,
                global => AppContext.GlobalIdentifierLookup.DatabaseIdLookup.GlobalToOrdinal(global.Value),
                both => both.OrdinalValue);
        }

        protected DatabaseGuid LookupDatabaseGlobalId(Identifier<DatabaseId, DatabaseGuid> databaseId)
        {
            // From JSON, the id can also be null so we need an extra check here:
            if (databaseId == null)
            {
                return DatabaseGuid.None;
            }

            // Mirror of LookupDatabaseOrdinalId: only an ordinal-only id needs the lookup, and a
            // combined id returns its global part directly.
            return databaseId.Match(
                ordinal => AppContext.GlobalIdentifierLookup.DatabaseIdLookup.OrdinalToGlobal(ordinal.Value),
                global => global.Value,
                both => both.GlobalValue);
        }

        protected StatementId LookupStatementOrdinalId(Identifier<StatementId, StatementGuid> statementId)
        {
            // From JSON, the id can also be null so we need an extra check here:
            if (statementId == null)
            {
                return StatementId.None;
            }

            // Same three cases as the database lookup, using the statement id lookup for a
            // global-only id.
            return statementId.Match(
                ordinal => ordinal.Value,
                global => AppContext.GlobalIdentifierLookup.StatementIdLookup.GlobalToOrdinal(global.Value),
                both => both.OrdinalValue);
        }

        /// <summary>
        /// allowNoLookup is false, so a global id that cannot be resolved makes the request fail
        /// instead of mapping to a default user. The request path is passed along with it.
        /// </summary>
        protected UserId LookupUserId(GlobalIdentifier userId)
        {
            return UserId.From(userId.ToId<UserId>(AppContext.GlobalIdentifierLookup, Request.RequestUri.AbsolutePath, allowNoLookup: false));
        }

        protected IEnumerable<UserId> LookupUserIds(IEnumerable<GlobalIdentifier> userIds)
        {
            // A null list yields null rather than an empty sequence. Select is deferred, so
            // UserId.From runs only when the caller enumerates the result.
            return userIds?.ToIds<UserId>(AppContext.GlobalIdentifierLookup, Request.RequestUri.AbsolutePath, allowNoLookup: false).Select(UserId.From);
        }

        protected void LookupGridRequestFilter(Shared.Helpers.Filter gridRequestFilter)
        {
            if (gridRequestFilter == null)
            {
                return;
            }

            // Only columns listed in UserIdColumnNames have their values rewritten. For any other
            // column the method only recurses into grouped filters.
            if (UserIdColumnNames.Contains(gridRequestFilter.Column))
            {
                // The as-casts leave values that are not strings, such as null or already numeric
                // ids, untouched. Each string is parsed as a global user id and replaced by the
                // resolved UserId's Value.
                var value1 = gridRequestFilter.Value1 as string;
                var value2 = gridRequestFilter.Value2 as string;

                if (value1 != null)
                {
                    gridRequestFilter.Value1 = LookupUserId(GlobalIdentifier.From(value1)).Value;
                }

                if (value2 != null)
                {
                    gridRequestFilter.Value2 = LookupUserId(GlobalIdentifier.From(value2)).Value;
                }

                if (gridRequestFilter.Values != null)
                {
                    // Entries are replaced in place by index, so the caller's list ends up holding
                    // resolved ids where it held strings.
                    for (var i = 0; i < gridRequestFilter.Values.Count; i++)
                    {
                        var item = gridRequestFilter.Values[i] as string;

                        if (item != null)
                        {
                            gridRequestFilter.Values[i] = LookupUserId(GlobalIdentifier.From(item)).Value;
                        }
                    }
                }
            }

            // Grouped filters are processed whatever this filter's column is, so user-id
            // conditions are converted at any nesting depth.
            if (gridRequestFilter.GroupedFilters != null)
            {
                foreach (var item in gridRequestFilter.GroupedFilters)
                {
                    LookupGridRequestFilter(item);
                }
            }
        }
    }
}
