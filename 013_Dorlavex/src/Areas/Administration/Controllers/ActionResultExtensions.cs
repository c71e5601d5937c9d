/*
 * Runs an action result with the response output redirected into an in-memory buffer, and returns
 * what the result wrote as a string instead of sending it to the client.
 */
using System.Web.Mvc;

namespace Dorlavex.Areas.Administration.Controllers
{
    public static class ActionResultExtensions
    {
        public static string Capture(this ActionResult result, ControllerContext controllerContext)
        {
            using (ResponseCapture response = new ResponseCapture(controllerContext.RequestContext.HttpContext.Response))
            {
                result.ExecuteResult(controllerContext);
                return response.ToString();
            }
        }
    }
}
