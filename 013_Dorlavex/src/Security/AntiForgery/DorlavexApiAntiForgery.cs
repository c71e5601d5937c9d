/*
 * The Web API version of the anti-forgery filter. It resolves IAntiForgeryValidation from a
 * dependency scope, which is disposed once the check finishes, and validates the current
 * System.Web request against the master context. A failed token check is rethrown as
 * BadRequestException, wrapping the original exception. A missing service registration fails with
 * a plain Exception.
 */
using Shared.Exceptions;
using System;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Helpers;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using System.Web.Mvc;

namespace Dorlavex.Security.AntiForgery
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class DorlavexApiAntiForgery : System.Web.Http.Filters.ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            using (var scope = actionContext.RequestContext.Configuration.DependencyResolver.BeginScope())
            {
                IAntiForgeryValidation antiForgeryValidator = scope.GetService(typeof(IAntiForgeryValidation)) as IAntiForgeryValidation;

                if (antiForgeryValidator == null)
                {
                    throw new Exception("Anti-forgery service has not been configured");
                }

                var appContext = AppContext.GetOrCreateFromCurrentHttpContext();
                
                try
                {
                    // The validator takes an HttpRequestBase, so the ambient System.Web request is
                    // wrapped; the Web API request message on actionContext is not used.
                    antiForgeryValidator.ValidateRequest(
                        new HttpRequestWrapper(System.Web.HttpContext.Current.Request), 
                        appContext.Master
                    );
                }
                catch (HttpAntiForgeryException ex)
                {
                    throw new BadRequestException("Invalid anti-forgery tokens", ex);
                }
            }
        }
    }
}
