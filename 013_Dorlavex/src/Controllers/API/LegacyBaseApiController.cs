/*
 * Provides a base for legacy API controllers plus a static helper for staged authorization checks.
 * Initialize obtains the DorlavexMaster and AppContext and sets the JSON formatter's serializer
 * settings from the global identifier lookup, so the helpers depend on it having run. The helpers
 * turn failures into HttpResponseException with a status code, build sorted and paged queries with
 * pagination headers, and translate global identifiers into ordinal ids. Dispose releases the
 * master held in HttpContext items and the app context.
 */
using Dorlavex.Identity;
using Dorlavex.Json;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Master;
using Dorlavex.Security.Filters;
using Shared.Web.ActionFilters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace Dorlavex.Controllers.API
{
    [DorlavexAuthorise]
    [OperationNaming]
    public class LegacyBaseApiController : ApiController
    {
        /// <summary>
        /// Assigned in Initialize and null before it; the authorization checks, entity lookups and
        /// query building all read it.
        /// </summary>
        public DorlavexMaster master;

        protected AppContext appContext;

        /// <summary>
        /// Throws 401 with a localized message when the current user cannot administer the named
        /// area, and returns normally otherwise.
        /// </summary>
        public void Authorise(string administrationArea)
        {
            if (!master.User.CanAdminister(administrationArea))
            {
                ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, MultiLingual.LanguageResources.Language.YouAreNotAuthorised);
            }
        }

        /// <summary>
        /// The error is added to ModelState before throwing, so the 400 body carries every model
        /// error gathered so far, not only this one.
        /// </summary>
        public void ThrowExceptionForInvalidModel(string key, string message)
        {
            ModelState.AddModelError(key, message);
            throw new HttpResponseException(ActionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, ModelState));
        }

        public void ThrowExceptionWithMessage(HttpStatusCode statusCode, string message)
        {
            throw new HttpResponseException(ActionContext.Request.CreateErrorResponse(statusCode, message));
        }

        /// <summary>
        /// Writes to the given response message if one is passed, else to the current HttpContext
        /// response; with no HttpContext the header is simply not written.
        /// </summary>
        protected static void AddEnumerableHeaders(int totalCount, HttpResponseMessage response = null)
        {
            if (response != null)
            {
                response.Headers.Add("X-Total-Count", totalCount.ToString());
            }
            else
            {
                HttpContext.Current?.Response.AddHeader("X-Total-Count", totalCount.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the request URL with beforeId added or replaced, e.g. /api/x?take=10 and
        /// beforeId 42 give &lt;/api/x?take=10&amp;beforeId=42&gt;; rel="More", appended as a Link
        /// header.
        /// </summary>
        protected void AddMoreLinkHeader(int beforeId)
        {
            var links = new List<string>();
            var uriBuilder = new UriBuilder(Request.RequestUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["beforeId"] = beforeId.ToString();
            uriBuilder.Query = query.ToString();
            links.Add($"<{uriBuilder.Path}{uriBuilder.Query}>; rel=\"More\"");
            HttpContext.Current.Response.AppendHeader("Link", string.Join(", ", links));
        }

        protected void AllowedContentType(string contentType)
        {
            // A request with no Content-Type header is let through; only a present header whose
            // media type (parameters such as charset aside) differs is rejected with 415.
            var mediaType = Request.Content?.Headers.ContentType?.MediaType;
            if (mediaType != null && !string.Equals(mediaType, contentType, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType)
                {
                    Content = new StringContent($"Request Content Type is not {contentType}"),
                    ReasonPhrase = $"Not {contentType}"
                });
            }
        }

        /// <summary>
        /// Each listed setting must be true on the user's profile, and the first false one throws
        /// 401; an empty list passes.
        /// </summary>
        protected void AuthoriseByProfileSettings(params string[] profileSettings)
        {
            foreach (var profileSetting in profileSettings)
            {
                if (!master.User.Profile[profileSetting])
                {
                    ThrowExceptionWithMessage(HttpStatusCode.Unauthorized, MultiLingual.LanguageResources.Language.YouAreNotAuthorised);
                }
            }
        }

        /// <summary>
        /// Disposes the master stored under the DorlavexMaster key in HttpContext items, which is
        /// the one this request used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (HttpContext.Current.Items.Contains("DorlavexMaster"))
                ((DorlavexMaster)HttpContext.Current.Items["DorlavexMaster"]).Dispose();

            appContext?.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The sort is built as an expression tree because the property is known only at runtime,
        /// after the mapper translates the API column name.
        /// </summary>
        protected IQueryable<MasterType> GenerateMasterEntitySetQuery<ApiType, MasterType>(WebApiToMasterMapper<ApiType, MasterType> mapper, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0, IQueryable<MasterType> initialQuery = null) where MasterType : class
        {
            var result = initialQuery ?? master.Set<MasterType>().AsQueryable();

            if (!string.IsNullOrWhiteSpace(sortColumn))
            {
                var masterProperty = mapper.WebApiToMasterProperty(sortColumn);
                // ThrowExceptionWithMessage always throws, so masterProperty is non-null past this
                // check.
                if (masterProperty == null)
                    ThrowExceptionWithMessage(HttpStatusCode.BadRequest, MultiLingual.LanguageResources.Language.SortColumnDoesNotExist);
                var type = typeof(MasterType);
                var parameter = System.Linq.Expressions.Expression.Parameter(type, "x");
                var propertyAccess = System.Linq.Expressions.Expression.MakeMemberAccess(parameter, masterProperty);
                var orderByExpression = System.Linq.Expressions.Expression.Lambda(propertyAccess, parameter);
                var orderBy = sortDescending ? "OrderByDescending" : "OrderBy";

                var resultExpression = System.Linq.Expressions.Expression.Call(typeof(Queryable), orderBy, new[] { type, masterProperty.PropertyType }, result.Expression, orderByExpression);

                result = result.Provider.CreateQuery<MasterType>(resultExpression);
            }

            // The count is taken after sorting but before skip and take, so 250 rows with skip 100
            // and take 50 still report X-Total-Count 250.
            AddEnumerableHeaders(result.Count());

            // Zero means no paging for both values, so a take of 0 returns all remaining rows
            // rather than none.
            if (skip != 0)
            {
                result = result.Skip(skip);
            }

            if (take != 0)
            {
                result = result.Take(take);
            }

            return result;
        }

        protected MasterType GetMasterEntityOrThrowNotFound<MasterType>(int id) where MasterType : class
        {
            // Find looks the entity up by primary key; a missing one becomes a 404 naming the id.
            var entity = master.Set<MasterType>().Find(id);
            if (entity == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, $"{MultiLingual.LanguageResources.Language.ID}: [{id}]");
            }
            return entity;
        }

        /// <summary>
        /// Order matters: appContext must exist before the formatter settings are built from its
        /// identifier lookup, and both are ready before any action runs.
        /// </summary>
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            master = DorlavexMaster.Instance();
            appContext = AppContext.GetOrCreateFromCurrentHttpContext();
            ((BaseJsonMediaTypeFormatter)controllerContext.Configuration.Formatters.JsonFormatter).SerializerSettings = GlobalIdentifierConverter.AsSerializerSettings(appContext.GlobalIdentifierLookup, StandardJsonSerializerSettings.Settings);
            base.Initialize(controllerContext);
        }

        protected HttpResponseException WrapExceptionInHttpResponse(HttpStatusCode statusCode, Exception exception)
        {
            return new HttpResponseException(ActionContext.Request.CreateErrorResponse(statusCode, exception));
        }

        /// <summary>
        /// A null identifier maps to DatabaseId.None; an ordinal is used as is, a global one is
        /// translated through the lookup, and when both are present the ordinal wins.
        /// </summary>
        protected DatabaseId LookupDatabaseOrdinalId(Identifier<DatabaseId, DatabaseGuid> databaseId)
        {
            if (databaseId == null)
            {
                return DatabaseId.None;
            }
            return databaseId.Match(ordinal => ordinal.Value, global => appContext.GlobalIdentifierLookup.DatabaseIdLookup.GlobalToOrdinal(global.Value), both => both.OrdinalValue);
        }

        protected UserId LookupUserId(GlobalIdentifier userId)
        {
            return UserId.From(userId.ToId<UserId>(appContext.GlobalIdentifierLookup, Request.RequestUri.AbsolutePath, true));
        }

        /// <summary>
        /// Null gives null; otherwise each identifier is resolved as in LookupUserId, and the
        /// Select projection runs when the result is enumerated.
        /// </summary>
        protected IEnumerable<UserId> LookupUserIds(IEnumerable<GlobalIdentifier> userIds)
        {
            if (userIds == null)
            {
                return null;
            }
            return userIds.ToIds<UserId>(appContext.GlobalIdentifierLookup, Request.RequestUri.AbsolutePath, true).Select(UserId.From);
        }
    }

    /// <summary>
    /// Only NotAuthorisedException is caught; any other exception from authzAction propagates
    /// without being logged.
    /// </summary>
    public static class LegacyApiAuthzHelper
    {
        /// <summary>
        /// 'Wrapper' for consistently using the Authz functions in the API whilst normalising our logging around those
        /// </summary>
        /// <remarks>
        /// Used whilst we gain confidence in the checks whilst still helping diagnose issues in production
        /// </remarks>
        [Obsolete("Used for STAR-380, will be removed when endpoints are confirmed to work with AuthZ checks")]
        public static void AuthzWithLogMaybeThrow(
            Action authzAction,
            Action logUnauthorisedCaller,
            bool featureFlagEnabled)
        {
            try
            {
                // A denial is always logged; it only propagates when featureFlagEnabled is set, otherwise
                // the call carries on.
                authzAction();
            }
            catch (Shared.Exceptions.NotAuthorisedException)
            {
                logUnauthorisedCaller();
                if (featureFlagEnabled)
                    throw;
            }
        }
    }
}
