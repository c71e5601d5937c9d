/*
 * Route constraint that rejects any route whose controller value is exactly "api".
 */
using System.Web;
using System.Web.Routing;

namespace Dorlavex.Areas.ControllerConstraints
{
    public class NoApiControllerConstraint : IRouteConstraint
    {
        private const string CONTROLLER = "controller";

        public bool Match(HttpContextBase httpContext, Route route, string parameterName, RouteValueDictionary values,
            RouteDirection routeDirection)
        {
            // A missing controller key passes. The comparison is an ordinal, case-sensitive match,
            // so "Api" also passes.
            return !values.ContainsKey(CONTROLLER) || values[CONTROLLER].ToString() != "api";
        }
    }
}
