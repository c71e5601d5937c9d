/*
 * Web API action filter that logs one line per matching request with status, method, route
 * template and elapsed milliseconds. OnActionExecuting stamps the start time into the request's
 * HttpContext items and OnActionExecuted reads it back. The filter is registered globally only
 * when response logging is enabled in configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using System.Net.Http;
using NLog;

namespace Dorlavex;

public class LogRouteFilter : ActionFilterAttribute
{
    private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// These are matched with StartsWith against the route template, not the request URL, and they
    /// line up with the three route prefixes WebApiConfig registers.
    /// </summary>
    private static readonly IEnumerable<string> ApiEndpointsToLog = new[]
    {
        "api/",
        "rebates/api",
        "crm/api"
    };
    
    /// <summary>
    /// Matched with Contains, and a match here wins over the prefixes above.
    /// </summary>
    private static readonly IEnumerable<string> RoutesToIgnore = new[]
    {
        // Ignore internal-use only endpoints
        "api/healthcheck/ok"
    };
    
    private const string START_TIME_KEY = @"StartTime";
    
    public override void OnActionExecuting(HttpActionContext actionContext)
    {
        HttpContext.Current.Items[START_TIME_KEY] = DateTime.UtcNow;

        base.OnActionExecuting(actionContext);
    }

    public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
    {
        var routeTemplate = actionExecutedContext.Request.GetRouteData().Route.RouteTemplate;

        if (!string.IsNullOrEmpty(routeTemplate)
            && !RoutesToIgnore.Any(routeTemplate.Contains)
            && ApiEndpointsToLog.Any(routeTemplate.StartsWith))
        {
            var response = actionExecutedContext.Response;
            // Zero when no start time is stored for the request, for example if OnActionExecuting
            // did not run for it.
            var duration = (HttpContext.Current.Items[START_TIME_KEY] is DateTime startTime ?
                                (DateTime.UtcNow - startTime) :
                                TimeSpan.Zero);
            int httpStatusCode;
            string httpStatusDescription;
            // A response supplies its own code; without one, an exception is reported as 500 with
            // its message, and having neither yields code 0.
            if (response != null)
            {
                httpStatusCode = (int)response.StatusCode;
                httpStatusDescription = response.ReasonPhrase;
            }
            else if (actionExecutedContext.Exception != null)
            {
                httpStatusCode = 500;
                httpStatusDescription = actionExecutedContext.Exception.Message;
            }
            else
            {
                httpStatusCode = 0;
                httpStatusDescription = "Failed to retrieve response details.";
            }

            // The duration is rounded to whole milliseconds, so 12.6 ms is logged as 13.
            Logger.Info(
                "Response {httpStatus.code} {httpStatus.description} for {request.method} {request.route} took {request.duration} ms.",
                httpStatusCode, httpStatusDescription,
                actionExecutedContext.Request.Method.ToString(), routeTemplate, Math.Round(duration.TotalMilliseconds, digits: 0));
        }

        base.OnActionExecuted(actionExecutedContext);
    }
}
