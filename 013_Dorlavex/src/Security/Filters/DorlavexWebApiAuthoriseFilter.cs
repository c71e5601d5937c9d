/*
 * A Web API authentication filter that accepts the System.Web user while that user's session is
 * still valid in the session authorisation cache. Otherwise it tries HTTP Basic credentials
 * against the master context. An exception in either step counts as not authenticated. If both
 * fail, the filter defers to any other authentication filter in the action's pipeline, and sets a
 * failure result only when there is none. Basic logins are logged as successes or failures. On
 * cloud instances, a matching username outside the listed endpoints draws a warning but is not
 * blocked.
 */
using System.Net.Http.Headers;
using System.Net.Security;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Mvc;
using static Shared.Utilities;
using Dorlavex.Security;
using System.Security.Principal;
using System.Security.Claims;
using System;
using System.Web;
using NLog;
using System.Linq;
using Shared.Extensions;
using Shared.Web.Extensions;
using Shared.Exceptions;
using Dorlavex.Models.Master;
using Dorlavex.Master.Security;

namespace Dorlavex.Security.Filters
{
    public class DorlavexWebApiAuthoriseFilter : IAuthenticationFilter
    {
        private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Path prefixes exempt from the restricted-user warning. StartsWith is case-sensitive
        /// here, so "/api/items/5" matches but "/API/items" does not.
        /// </summary>
        private static IEnumerable<string> AllowedEndpoints { get; } = new List<string>()
        {
            "/api/sources",
            "/api/items",
            "/api/custom-period-types"
        };

        public bool AllowMultiple
        {
            get { return true; }
        }

        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            bool isAuthenticated = false;
            IPrincipal principal = null;
            try
            {
                // If HttpContext.Current, its User or its Session is unavailable, the exception is
                // caught below and the request is treated as unauthenticated.
                isAuthenticated = HttpContext.Current.User.Identity.IsAuthenticated;
                principal = HttpContext.Current.User;

                // The cache is given a delegate that loads the session record by ID from
                // ISessionContext. A false result drops the cookie identity, so Basic
                // authentication is tried next.
                if (isAuthenticated)
                {
                    // If the session has been revoked / removed, uphold that decision
                    if (!DependencyResolver.Current.GetService<ISessionAuthorizationCache>().IsValid(
                            Guid.Parse(HttpContext.Current.Session.SessionID),
                            (guid) => DependencyResolver.Current.GetService<Master.Contexts.ISessionContext>().FindByID(guid)
                        )
                    )
                    {
                        isAuthenticated = false;
                        principal = null;
                    }
                }
            }
            catch
            {
                isAuthenticated = false;
                principal = null;
            }

            if (!isAuthenticated)
            {
                try
                {
                    //Try basic authentication
                    var basicAuthenticationResult = ValidateBasicAuthentication(context);
                    // A principal is created only on success. It is named after the Basic username
                    // and has no roles.
                    if (basicAuthenticationResult.Success)
                    {
                        isAuthenticated = true;
                        principal = new GenericPrincipal(
                            new GenericIdentity(basicAuthenticationResult.Username), new string[] { }
                        );
                    }
                }
                catch
                {
                }
            }

            // StartNew runs the assignment on the task pool and the method awaits it, so the
            // principal or ErrorResult is in place before AuthenticateAsync returns.
            await Task.Factory.StartNew(() =>
            {
                if (isAuthenticated && principal != null)
                {
                    context.Principal = principal;
                }
                else
                {
                    //See if we've got an authentication attribute on our controller
                    foreach (var filter in context.ActionContext.ActionDescriptor.GetFilterPipeline())
                    {
                        // Skipping this instance keeps the filter from counting itself. Finding
                        // any other IAuthenticationFilter leaves the request with neither a
                        // principal nor an error, so that filter decides.
                        if (!ReferenceEquals(filter.Instance, this) && filter.Instance is IAuthenticationFilter)
                            //If there is and authorisation filter anywhere on the controller then return and use that
                            return;
                    }

                    //If we haven't got a filter then fail
                    context.ErrorResult = new AuthenticationFailureResult("Not authenticated", context.Request);
                }
            });
        }


        private BasicAuthenticationResult ValidateBasicAuthentication(HttpAuthenticationContext context)
        {
            var httpContext = HttpContext.Current;
            // The route template, not the concrete request path, is what goes to the login logger.
            var path = context.ActionContext.ControllerContext.RouteData.Route.RouteTemplate;
            var usernamePassword = (new HttpRequestWrapper(httpContext.Request)).BasicAuthentication();
            var username = usernamePassword.Item1;
            var password = usernamePassword.Item2;
            var httpContextBase = new HttpContextWrapper(httpContext);
            var ac = AppContext.GetOrCreateFromHttpContext(httpContextBase);
            var user = ac.Master.Users.FindUserByUsername(username);

            var loginLogger = Loggers.Security.LoginLogger.ForRequest(
                httpContextBase,
                DependencyResolver.Current.GetService<Dorlavex.Master.Contexts.Logging.ISecurityLogger>(),
                Logger,
                Loggers.Security.LoginSource.BasicAuth,
                path
            );

            try
            {
                // avoid an NRE to provide a meaningful AppInsights report
                if (user == null)
                    loginLogger.LogFailedLoginDueToMissingUser(username);

                var isSettingEnabled = ac.Master.SystemSettingsRepository.RestrictDorlavexUserAccess;

                // The warning needs all four conditions: a cloud instance, the restriction setting
                // on, a matching username, and a path outside AllowedEndpoints. It only logs and
                // never refuses the request.
                if (ac.IsOnCloud
                    && isSettingEnabled
                    && user.Username.IsDorlavexUsername()
                    && !AllowedEndpoints.Any(endpoint => httpContext.Request.Path.StartsWith(endpoint))
                )
                {
                    Logger.Warn(
                        "This API endpoint {RequestPath} will be restricted for the user {username} soon.",
                        httpContext.Request.Path,
                        user.Username
                    );
                }

                // A locked account is refused before the password is checked, and no failed login
                // is logged for it.
                if (user.IsLocked)
                {
                    return new BasicAuthenticationResult()
                    {
                        Success = false
                    };
                }

                // A wrong password surfaces as NotAuthenticatedException and is logged below. Any
                // other exception escapes to AuthenticateAsync, which treats it as a failure.
                ac.Master.Authenticate(username, password);
                loginLogger.LogSuccessfulLogin(user);
                return new BasicAuthenticationResult()
                {
                    Success = true,
                    Username = username
                };
            }
            catch (NotAuthenticatedException)
            {
                loginLogger.LogFailedLoginDueToIncorrectPassword(user);
            }
            return new BasicAuthenticationResult()
            {
                Success = false
            };
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The outcome of one Basic attempt; Username is filled in only when Success is true.
        /// </summary>
        private class BasicAuthenticationResult
        {
            internal bool Success { get; set; }
            internal string Username { get; set; }
        }
    }
}
