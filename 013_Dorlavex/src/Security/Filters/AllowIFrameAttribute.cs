using System;
using System.Web.Mvc;
using Dorlavex.Master.Values;

namespace Dorlavex.Security.Filters
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
  public class AllowIFrameAttribute : ActionFilterAttribute
  {
    public override void OnResultExecuted(ResultExecutedContext filterContext)
    {
      var response = filterContext.HttpContext.Response;

      // Removes X-Frame-Options after the result has run, so the response can be framed by other
      // sites.
      if (!String.IsNullOrWhiteSpace(response.Headers.Get(HeaderName.XFrameOptions.Value)))
      {
        // We need to remove this header, as the X-Frame-Options has been previously set and it is not allowed to be set twice.
        response.Headers.Remove(HeaderName.XFrameOptions.Value);
      }
    }
  }
}
