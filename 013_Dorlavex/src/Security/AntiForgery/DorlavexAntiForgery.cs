/*
 * An MVC action filter that checks the anti-forgery tokens before an action runs, using the
 * IAntiForgeryValidation service resolved from the MVC dependency resolver. If the token check
 * fails, the action is skipped and the client gets a 400 response: a JSON message when the request
 * accepts application/json, and plain text otherwise. Any other exception from validation passes
 * through unchanged.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;

namespace Dorlavex.Security.AntiForgery
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class DorlavexAntiForgery : ActionFilterAttribute
    {
        private const string ERROR_MESSAGE = "Invalid anti-forgery token";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var antiForgeryValidator = DependencyResolver.Current.GetService<IAntiForgeryValidation>();
            var appContext = AppContext.GetOrCreateFromHttpContext(filterContext.HttpContext);
            
            try
            {
                antiForgeryValidator.ValidateRequest(filterContext.HttpContext.Request, appContext.Master);
            }
            catch (HttpAntiForgeryException)
            {
                // AcceptTypes is null when the request sends no Accept header, so it is tested
                // before Contains is called on it.
                if (filterContext.HttpContext.Request.AcceptTypes != null && filterContext.HttpContext.Request.AcceptTypes.Contains("application/json"))
                {
                    filterContext.Result = new JsonResult { Data = s_responseBody };
                }
                else
                {
                    filterContext.Result = new ContentResult { Content = ERROR_MESSAGE };
                }

                // Setting Result keeps the action from running. Neither result type carries a
                // status code, so the 400 is set on the response directly.
                filterContext.HttpContext.Response.StatusCode = 400;
            }
        }

        /// <summary>
        /// One anonymous object is shared by all requests and serialises as a single message
        /// property.
        /// </summary>
        private static readonly object s_responseBody = new { message = ERROR_MESSAGE };
    }
}
