using System.Diagnostics;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Shared.Web.ActionFilters
{
    /// <summary>
    /// Sets the operation naming convention so all logs relating to an action are easier to find
    /// </summary>
    public class OperationNamingAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // A null route template clears the tag. Nothing happens when there is no current
            // activity.
            Activity.Current?.SetTag("http.route", actionContext?.ControllerContext?.RouteData?.Route?.RouteTemplate);
        }
    }
}
