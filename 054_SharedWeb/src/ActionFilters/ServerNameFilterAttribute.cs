using System;
using System.Web.Mvc;

namespace Shared.Web.ActionFilters
{
    /// <summary>
    /// Sets the server name header on the response
    /// </summary>
    public sealed class ServerNameFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Headers.Add throws if a header with this name already exists, so the filter must run
            // only once per response.
            filterContext.HttpContext.Response.Headers.Add("ServerName", Environment.MachineName);
        }
    }
}
