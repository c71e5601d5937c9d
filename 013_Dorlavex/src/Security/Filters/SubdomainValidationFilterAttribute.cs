/*
 * MVC authorisation that, when Cloudy.Is is true, requires the request's subdomain to resolve to
 * an organisation; otherwise every request passes. A refusal redirects to the brand company's
 * website instead of returning 401.
 */
using Dorlavex.Branding;
using Dorlavex.Models.Master;
using Shared.Web.Extensions;
using System.Web;
using System.Web.Mvc;

namespace Dorlavex.Security.Filters
{
    public sealed class SubdomainValidationFilterAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase context)
        {
            if (!Cloudy.Is)
                return true;

            return Cloudy.GetOrganisation(context.Subdomain(), true) != null;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext context)
        {
            var brand = new ConstantBrandProvider().GetBrand();
            context.Result = new RedirectResult(brand.Company.WebSite);
        }
    }
}
