/*
 * MVC authorisation that, for authenticated requests, looks up the server-side session record
 * keyed by the ASP.NET session ID. When that record is missing or has ended, it signs the user out
 * of both cookies and refuses the request. A live session is written to the session authorisation
 * cache, and the standard AuthorizeAttribute rules then decide.
 */
using Dorlavex.Identity;
using Dorlavex.Loggers.Security;
using Dorlavex.Master.Contexts;
using Dorlavex.Security;
using System;
using System.Web;
using System.Web.Mvc;

namespace Dorlavex.Security.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class DorlavexAuthoriseAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            try
            {
                if (httpContext.Request.IsAuthenticated)
                {
                    var sessionContext = DependencyResolver.Current.GetService<ISessionContext>();
                    // The session ID must parse as a Guid; if it does not, the catch below refuses
                    // access.
                    var sessionGuid = Guid.Parse(httpContext.Session.SessionID);
                    var activeSession = sessionContext.FindByID(sessionGuid);

                    if (activeSession == null || activeSession.End.HasValue)
                    {
                        // Session has been removed / revoked, so sign the user out and redirect them
                        // back to the login page
                        httpContext.GetOwinContext().Authentication.SignOut(
                            "ApplicationCookie",
                            "ExternalCookie"
                        );
                        return false;
                    }

                    sessionContext.SessionAuthorizationCache.AddOrUpdate(activeSession.ID, UserId.From(activeSession.UserID));
                }
            }
            catch (Exception)
            {
                return false;
            }
            return base.AuthorizeCore(httpContext);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            // Returning without setting Result lets the action run even though AuthorizeCore
            // refused. Actions marked for anonymous external access rely on this; all other
            // actions get 401.
            if (filterContext.ActionDescriptor.IsDefined(typeof(DorlavexAuthoriseAnonymousAttribute), true))
            {
                return;
            }

            filterContext.Result = new HttpUnauthorizedResult();
        }
    }
}
