/*
 * Web API authorisation that, for paths containing /rebates/api/, replaces the standard check with
 * the app context's rebates-access test; other paths keep the base AuthorizeAttribute rules.
 * Unauthenticated callers get the base 401 response, while authenticated callers who fail the
 * check get 403.
 */
using Dorlavex.Master.Repositories;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Dorlavex.Security.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class RebatesAuthorizationFilter : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(HttpActionContext actionContext)
        {
            if (!actionContext.RequestContext.Principal.Identity.IsAuthenticated)
            {
                base.HandleUnauthorizedRequest(actionContext);
                return;
            }

            actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden);
        }

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            // Contains matches anywhere in the path and is case-sensitive, so /Rebates/API/ falls
            // back to the base check.
            if (!actionContext.Request.RequestUri.LocalPath.Contains("/rebates/api/"))
            {
                return base.IsAuthorized(actionContext);
            }

            var appContext = AppContext.GetOrCreateFromCurrentHttpContext();
            return appContext.IsRebatesAccessibleToCurrentUser();
        }
    }
}
