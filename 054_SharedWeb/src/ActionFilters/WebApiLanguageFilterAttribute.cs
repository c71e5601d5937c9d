using Shared.Extensions;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Shared.Web.ActionFilters
{
    /// <summary>
    /// Language filter for ajax requests that use WebAPI. Determines if the language querystring is set or if a language cookie is set. If the language querystring is set it
    /// Checks if the language querystring value is set, if yes then use language value, of not check if language cookie is set. if yes then set the current thread culture from the
    /// the language cookie value
    /// </summary>
    public sealed class WebApiLanguageFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var request = actionContext.Request;

            // Only the first "language" cookie is read.
            var cookieValue = request.Headers.GetCookies("language").FirstOrDefault()?["language"].Value;
            // The query key is matched case-insensitively, and the query value takes precedence
            // over the cookie. If neither is present, the thread culture is left unchanged.
            var language = request.GetQueryNameValuePairs().FirstOrDefault(kv => kv.Key.ToLower() == "language").Value ?? cookieValue;
            if (!string.IsNullOrWhiteSpace(language))
            {
                language = LanguageHelper.GetImplementedCulture(language);
                // CultureInfo throws if the mapped name is not a valid culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
            base.OnActionExecuting(actionContext);
        }
    }

}
