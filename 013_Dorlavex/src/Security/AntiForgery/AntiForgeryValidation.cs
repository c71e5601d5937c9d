using Dorlavex.Master.Contexts;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Web.Extensions;
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;

namespace Dorlavex.Security.AntiForgery
{
    /// <summary>
    /// Skips token checks for requests whose basic-auth credentials the master context accepts;
    /// every other request must carry a matching cookie token and header token.
    /// </summary>
    public class AntiForgeryValidation : IAntiForgeryValidation
    {
        /// <summary>
        /// ValidateRequest uses a special header to determine whether Antiforgery
        /// should be validating. If the header is set then Antiforgery expects the
        /// corresponding cookie name (.AspNetCore.Antiforgery.HNdPB2wPa8E) instead of what was ".__RequestVerificationtoken_Lw__"
        /// 
        /// We will leverage this header for validating antiforgery tokens in headers.
        /// If this header is not set then antiforgery will expect the request token to be in a field
        /// </summary>
        public static string RequestVerificationHeaderName = AntiForgeryConfig.CookieName;

        private readonly IApplicationErrorLogger _logger;

        public AntiForgeryValidation(IApplicationErrorLogger logger)
        {
            _logger = logger;
        }

        public void ValidateRequest(System.Web.HttpRequestBase request, IMasterContext masterContext)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (masterContext == null)
            {
                throw new ArgumentNullException(nameof(masterContext));
            }

            // Credentials that are present but rejected do not end the check; the request falls
            // through to token validation.
            if (IsRequestUsingValidBasicAuth(request, masterContext))
            {
                //No anti-forgery token required
                return;
            }

            string cookieToken = GetCookieToken(request);
            // The request token comes from a header named the same as the anti-forgery cookie,
            // never from a form field.
            string formToken = GetRequestTokenFromHeaders(request);

            try
            {
                System.Web.Helpers.AntiForgery.Validate(cookieToken, formToken);
            }
            catch (HttpAntiForgeryException ex)
            {
                // Only HttpAntiForgeryException is logged; it is rethrown so each filter can turn
                // it into its own response.
                _logger.LogException(ex, "EXCEPTION");

                throw;
            }
        }

        private bool IsRequestUsingValidBasicAuth(HttpRequestBase httpRequest, IMasterContext masterContext)
        {
            if (!httpRequest.TryGetBasicAuthentication(out var basicAuthentication))
            {
                return false;
            }

            return masterContext.IsValidCredentials(basicAuthentication.Item1, basicAuthentication.Item2);
        }

        private string GetRequestTokenFromHeaders(HttpRequestBase httpRequest)
        {
            return httpRequest.Headers[RequestVerificationHeaderName];
        }

        private string GetCookieToken(HttpRequestBase httpRequest)
        {
            // Null when the cookie is absent, and that null is passed on to Validate.
            return httpRequest.Cookies[AntiForgeryConfig.CookieName]?.Value;
        }
    }
}
