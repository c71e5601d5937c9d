/*
 * A Web API authentication filter that leaves an already authenticated principal in place.
 * Otherwise it assigns an anonymous principal when the Referer header points at an external link
 * and ExternalLinks is on, storing the referrer's entity and external ID in the request
 * properties. Every other request gets an authentication failure result. ChallengeAsync adds
 * nothing.
 */
using Dorlavex.Models.Master;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using System.Security.Principal;
using System.Net.Http;
using IPrincipal = System.Security.Principal.IPrincipal;

namespace Dorlavex.Security.Filters
{
    public class DorlavexWebApiAuthoriseAnonymousFilter : ActionFilterAttribute, IAuthenticationFilter
    {
        public override bool AllowMultiple
        {
            get { return true; }
        }

        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            IPrincipal principal = null;
            if (context.Principal != null && context.Principal.Identity.IsAuthenticated)
            {
                // Returning early leaves both the principal and ErrorResult untouched.
                return;
            }

            try
            {
                // A missing Referer header, or any exception in this block, leaves principal null,
                // so the request fails below.
                var extUri = new ExternalAccessUri(context.Request.Headers.Referrer);
                if (extUri.IsValid && DorlavexMaster.Instance().IsSettingTrue("ExternalLinks"))
                {
                    principal = AnonymousPrincipalFactory.Create();
                    context.Request.Properties.Add("RefererEntity", extUri.Entity);
                    context.Request.Properties.Add("RefererExternalID", extUri.ExternalID);
                }
            }
            catch { } //Busted uri segments

            // The assignment runs as a task-pool task and is awaited, so the principal or the
            // error is set before AuthenticateAsync completes.
            await Task.Factory.StartNew(() =>
            {
                if (principal != null)
                {
                    context.Principal = principal;
                }
                else
                {
                    context.ErrorResult = new AuthenticationFailureResult("Not authenticated", context.Request);
                }
            });
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
