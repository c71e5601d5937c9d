using Microsoft.Owin;
using System;

namespace Shared.Web.Extensions
{
    public static class OwinExtensions
    {
        /// <summary>
        /// Gets a value indicating whether this request is an AJAX request on the specified IOwinRequest.
        /// </summary>
        /// <remarks>
        /// Borrowed from ASP.NET MVC http://aspnetwebstack.codeplex.com/SourceControl/latest#src/System.Web.Mvc/HttpRequestExtensions.cs
        /// </remarks>
        /// <param name='request'>The <see cref="T:Microsoft.Owin.IOwinRequest" /> instance on which the IsAjaxRequest method is called.</param>
        /// <returns>
        ///   <c>true</c> if  this request is an AJAX request (as determined by the presence of the X-Requested-With header); otherwise, <c>false</c>.</returns>
        public static bool IsAjaxRequest(this IOwinRequest request)
        {
            // We treat the X-Requested-With: XMLHttpRequest request header as the legacy way to detect an Ajax request.
            // This applies to libraries like Prototype, jQuery, and Microsoft Ajax.
            if(request.Query != null && request.Query["X-Requested-With"] == "XMLHttpRequest")
            {
                return true;
            }

            // Support page method arguments.
            // Older versions of the MicrosoftAjax script did not properly send the X-Requested-With header.
            // For this reason we also look at the standard Accept header to determine if the content is supposed to be Json.
            if(request.Headers != null && request.Headers["Accept"] != null && request.Headers["Accept"].Equals("application/json", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            // Postman also does not send it. this makes it annoying to debug iFlows/API.
            // http://stackoverflow.com/questions/17940523/how-to-customize-postman-define-your-own-header-key-names
            // UpperCamelCase or all lowercase are both OK
            // User-Agent: PostmanRuntime/3.0.4
            // User-Agent: Postman/4.9.1
            if (request.Headers != null && request.Headers["User-Agent"] != null && request.Headers["User-Agent"].ToLowerInvariant().Contains("postman"))
            {
                return true;
            }

            if(request.Headers != null && request.Headers["X-Requested-With"] != null && request.Headers["X-Requested-With"].Equals("XMLHttpRequest", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }


            return false;
        }
    }
}
