/*
 * MVC authorisation that lets authenticated users through. Otherwise it admits anonymous visitors
 * whose referrer is an external link, but only when the ExternalLinks setting is on. In that case
 * it puts an anonymous principal on the context and records the referrer's entity and external ID
 * in HttpContext.Items.
 */
using Dorlavex.Models.Master;
using System;
using System.Web;
using System.Web.Mvc;

namespace Dorlavex.Security.Filters
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class DorlavexAuthoriseAnonymousAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext.User != null
                && httpContext.User.Identity.IsAuthenticated)
            {
                return true;
            }

            try
            {
                // UrlReferrer is null when there is no Referer header. That exception, and any
                // other thrown in this block, lands in the empty catch and ends in a refusal.
                var extUri = new ExternalAccessUri(httpContext.Request.UrlReferrer);
                if (extUri.IsValid)
                {
                    var dorlavexMaster = DorlavexMaster.Instance(httpContext);

                    //Check allow external links is enabled on the server
                    if (!dorlavexMaster.IsSettingTrue("ExternalLinks"))
                    {
                        return false;
                    }

                    //Set user as anonymous
                    httpContext.User = AnonymousPrincipalFactory.Create();
                    httpContext.Items.Add("RefererEntity", extUri.Entity);
                    httpContext.Items.Add("RefererExternalID", extUri.ExternalID);
                    return true;
                }
            }
            catch { } //Busted uri segments

            return false;
        }
    }
}
