/*
 * An MVC action filter that adds security response headers before an action runs and may remove
 * them again before the result executes. Feature flags drive both steps and are fetched through
 * the factory on each call; a null repository counts as every header enabled and nothing disabled.
 * The frame-options header is added unless that flag disables it or the status is already a
 * redirect. The extended headers and a nonce-based Content-Security-Policy are added only
 * alongside it, and only when extended headers are enabled.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Dorlavex.Master.Values;
using Dorlavex.Master.Repositories;
using Shared.Web.Extensions;

namespace Dorlavex.Security.Filters
{
    public class SecurityHeadersFilterAttribute : ActionFilterAttribute
    {
        // Headers that should always be added
        private static List<(HeaderName name, string value)> BaseGlobalHeaders { get; } = new List<(HeaderName name, string value)>()
        {
            (HeaderName.XFrameOptions, "SAMEORIGIN"),
        };

        /// <summary>
        /// Headers that are part of a new set of global HTTP Security headers. 
        /// </summary>
        private static List<(HeaderName name, string value)> NewGlobalHeaders { get; } = new List<(HeaderName name, string value)>()
        {
            (HeaderName.StrictTransportSecurity, "max-age=31536000; includeSubDomains"),
            (HeaderName.XContentTypeOptions, "nosniff"),
            (HeaderName.ReferrerPolicy, "same-origin"),
            (HeaderName.PermissionsPolicy, "cross-origin-isolated=(self)")
        };

        /// <summary>
        /// Called on every action and result, so flag values are read for each request. The factory
        /// may return null.
        /// </summary>
        private Func<IFeatureFlagRepository> FeatureFlagRepoFactory { get; }

        public SecurityHeadersFilterAttribute(Func<IFeatureFlagRepository> featureFlagFactory)
        {
            FeatureFlagRepoFactory = featureFlagFactory;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var flagRepository = FeatureFlagRepoFactory();
            var httpContext = filterContext.HttpContext;
            var httpResponse = httpContext.Response;
            var responseCode = httpResponse.StatusCode;
            // Status codes from 300 to 399 count as redirects: 302 gets no headers, while 200 or
            // 404 gets them. This is the status before the action has run.
            var isRedirect = responseCode > 299 && responseCode < 400;

            if (FrameOptionsHeaderEnabled(flagRepository) && !isRedirect)
            {
                foreach (var (headerName, headerValue) in BaseGlobalHeaders)
                {
                    // The indexer replaces any existing value instead of adding a second header.
                    httpResponse.Headers[headerName.Value] = headerValue;
                }

                if (ExtendedSecurityHeadersEnabled(flagRepository))
                {
                    foreach (var (headerName, headerValue) in NewGlobalHeaders)
                    {
                        httpResponse.Headers[headerName.Value] = headerValue;
                    }

                    // With a nonce of abc the header reads: script-src 'self' 'nonce-abc'
                    // 'unsafe-eval'. The nonce comes from the request's HttpContext, so script
                    // tags rendered in the same request can carry the matching value.
                    var cspComponents = new List<string>();
                    cspComponents.Add("script-src 'self'"); // Restrict source of primary scripts
                    cspComponents.Add($"'nonce-{httpContext.GetNonce().Value}'"); // Nonce in script tags
                    cspComponents.Add("'unsafe-eval'");
                    httpResponse.Headers[HeaderName.ContentSecurityPolicy.Value] = string.Join(" ", cspComponents);
                }
            }

            base.OnActionExecuting(filterContext);
        }

        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            var flagRepository = FeatureFlagRepoFactory();
            var httpResponseBase = filterContext.HttpContext.Response;

            // When either flag is set, every header this filter can add is removed, including the
            // CSP. With a null repository both checks are false and nothing is removed.
            if (FrameOptionsHeaderDisabled(flagRepository) || PerRouteHeadersDisabled(flagRepository))
            {
                foreach (var (headerName, _) in BaseGlobalHeaders)
                {
                    httpResponseBase.Headers.Remove(headerName.Value);
                }

                foreach (var (headerName, _) in NewGlobalHeaders)
                {
                    httpResponseBase.Headers.Remove(headerName.Value);
                }

                httpResponseBase.Headers.Remove(HeaderName.ContentSecurityPolicy.Value);
            }

            base.OnResultExecuting(filterContext);
        }

        private bool PerRouteHeadersDisabled(IFeatureFlagRepository flagRepository)
        {
            return (flagRepository != null && flagRepository.DisablePerRouteSecurityHeaders);
        }

        private bool FrameOptionsHeaderDisabled(IFeatureFlagRepository flagRepository)
        {
            return (flagRepository != null) && flagRepository.DisableFrameOptionsHeader;
        }

        /// <summary>
        /// The exact complement of FrameOptionsHeaderDisabled: a null repository counts as enabled,
        /// not disabled.
        /// </summary>
        private bool FrameOptionsHeaderEnabled(IFeatureFlagRepository flagRepository)
        {
            return (flagRepository == null) || (flagRepository.DisableFrameOptionsHeader == false);
        }

        private bool ExtendedSecurityHeadersEnabled(IFeatureFlagRepository flagRepository)
        {
            return (flagRepository == null) || (flagRepository.EnableExtendedSecurityHeaders);
        }
    }
}
