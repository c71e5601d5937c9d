/*
 * Checks which MomentController action a POST reaches through Web API attribute routing. The
 * configuration sees only MomentController, maps its attribute routes, and then for each URL runs
 * route matching, controller selection and action selection as a real request would.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Dorlavex.Controllers.API;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// Which MomentController action a POST to the moments reaches, through Web API's attribute routes.
    /// </summary>
    public class MomentRoutesTests
    {
        /// <summary>
        /// Limits controller discovery to MomentController, so only its attribute routes are mapped
        /// and selected.
        /// </summary>
        private sealed class MomentControllerOnly : IHttpControllerTypeResolver
        {
            /// <summary>
            /// The assemblies resolver is ignored.
            /// </summary>
            public ICollection<Type> GetControllerTypes(IAssembliesResolver assembliesResolver) => new[] { typeof(MomentController) };
        }

        [Fact]
        public void A_post_of_one_moment_and_a_post_of_several_each_reach_one_action()
        {
            // Brand new configuration; the services below are Web API's defaults apart from the
            // replaced type resolver.
            var config = new HttpConfiguration();
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new MomentControllerOnly());
            // MapHttpAttributeRoutes must come before EnsureInitialized, which reads the
            // controllers' attributes and builds the routes.
            config.MapHttpAttributeRoutes();
            config.EnsureInitialized();

            // Returns the name of the action a POST to moments plus the suffix selects; with no
            // matching route, routeData is null and selection fails.
            string ActionFor(string url)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/period-types/3/moments" + url);
                var routeData = config.Routes.GetRouteData(request);
                // The controller selector and action selector read the configuration and route
                // data from the request, so both must be attached before selection.
                request.SetConfiguration(config);
                request.SetRouteData(routeData);
                var context = new HttpControllerContext(config, routeData, request) { ControllerDescriptor = config.Services.GetHttpControllerSelector().SelectController(request) };
                return config.Services.GetActionSelector().SelectAction(context).ActionName;
            }

            // The plain moments URL with period type 3 goes to the action for a single moment.
            Assert.Equal("CreatePeriodTypeMoment", ActionFor(""));
            // Adding /bulk goes to the action for several moments; neither URL may match two
            // actions.
            Assert.Equal("CreateMultiplePeriodTypeMoments", ActionFor("/bulk"));
        }
    }
}
