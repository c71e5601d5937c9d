using Shared.Extensions;
using System.Web.Mvc;

namespace Shared.Web.ActionFilters
{
    /// <summary>
    /// Language filter for MCV controllers. Determines if a language querystring parameter has been passed and sets the culture and UI culture for
    /// the current request.
    /// </summary>
    public sealed class LanguageFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;

            var languageCookie = request.Cookies["language"];
            // Only the first Accept-Language entry is used. Any quality suffix is passed through
            // as part of the value.
            var userLanguage = request.UserLanguages?[0];
            var cookieLanguage = languageCookie?.Value;
            var queryStringLanguage = filterContext.HttpContext.Request.QueryString["language"];
            string selectedLanguage = null;

            // Precedence is query string, then cookie, then browser language. An empty query value
            // still wins because only null is skipped.
            if (queryStringLanguage != null)
            {
                selectedLanguage = queryStringLanguage;
            }
            else if (!string.IsNullOrEmpty(cookieLanguage))
            {
                selectedLanguage = cookieLanguage;
            }
            else
            {
                selectedLanguage = userLanguage;
            }

            // The selected language may be null here when no source provides one.
            selectedLanguage = LanguageHelper.GetImplementedCulture(selectedLanguage);
            LanguageHelper.SetCurrentThreadCulture(selectedLanguage);

            base.OnActionExecuting(filterContext);
        }
    }

}
