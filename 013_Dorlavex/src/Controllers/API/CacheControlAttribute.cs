/*
 * Action filter that sets a Cache-Control max-age on responses, one hour unless a duration in
 * seconds is given.
 */
using System;
using System.Net.Http.Headers;
using System.Web.Http.Filters;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// Sets the cache control header of the response to the provided duration
    /// </summary>
    public class CacheControlAttribute : ActionFilterAttribute
    {
        public CacheControlAttribute()
        {
            DurationSeconds = 3600;
        }

        public CacheControlAttribute(int durationSeconds)
        {
            DurationSeconds = durationSeconds;
        }

        public int DurationSeconds { get; set; }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            // Response is null when the action threw, so there is no header to set.
            if (context.Response == null)
            {
                return;
            }

            // This replaces any Cache-Control value already on the response.
            context.Response.Headers.CacheControl = new CacheControlHeaderValue
            {
                MaxAge = TimeSpan.FromSeconds(DurationSeconds)
            };

            base.OnActionExecuted(context);
        }
    }
}
