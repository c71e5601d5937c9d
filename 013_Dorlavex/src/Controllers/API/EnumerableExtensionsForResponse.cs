/*
 * Adds a total-count header, named by HeaderName.XTotalCount, to the current HTTP response and
 * returns the input unchanged for chaining.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dorlavex.Master.Values;
using Shared.Helpers;

namespace Dorlavex.Controllers.API
{
    public static class EnumerableExtensionsForResponse
    {
        public static IEnumerable<T> WithEnumerableResponseHeaders<T>(this IEnumerable<T> collection)
        {
            // Count() enumerates the whole sequence here, so a deferred query runs again when the
            // caller enumerates it.
            HttpContext.Current.Response.AddHeader((string)HeaderName.XTotalCount, collection.Count().ToString());

            return collection;
        }

        public static PageResponse<T> WithEnumerableResponseHeaders<T>(this PageResponse<T> pageResponse)
        {
            // The header carries TotalCount, not the number of items in this page.
            HttpContext.Current.Response.AddHeader((string)HeaderName.XTotalCount, pageResponse.TotalCount.ToString());

            return pageResponse;
        }
    }
}
