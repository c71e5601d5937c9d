/*
 * Web API endpoints under api/installed-solutions delete an installed solution and list installed
 * solutions. Both first run an authorisation check on the master solutions context. A delete is
 * followed by a health-check metric. The list comes from a collection query handler that maps
 * master solutions to the web API model and puts the total count in the response headers.
 */
using System.Collections.Generic;
using System.Web.Http;
using Dorlavex.Security;
using Shared.Exceptions;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.Mappers;
using Shared.Web.ActionFilters;
using Dorlavex.Models.WebApi.Mediator;
using Dorlavex.Models.WebApi;
using Dorlavex.Models.SolutionTemplates;

namespace Dorlavex.Controllers.API
{
	[WebApiLanguageFilter]
	[RoutePrefix("api/installed-solutions")]
	public class SolutionsController : LegacyBaseSyncApiController
	{
		private ISendDeleteSolutionMetric SendDeleteSolutionMetric { get; }

		public SolutionsController(ISendDeleteSolutionMetric sendDeleteSolutionMetric)
		{
			this.SendDeleteSolutionMetric = sendDeleteSolutionMetric;
		}

		[Route("{solutionId}")]
		[LegacyExceptionFilter]
		[HttpDelete]
		public void DeleteInstalledSolution(int solutionId, [FromUri]bool keepItems = false)
		{
			appContext.Master.Solutions.Authorise();

			// Fetched before the delete so the metric below can still describe the solution once
			// it is gone.
			var solution = appContext.Master.Solutions.GetByID(solutionId);

			// keepItems comes from the query string and defaults to false. The same value is
			// passed to the metric.
			appContext.Master.Solutions.Delete(solutionId, keepItems);

			SendDeleteSolutionMetric.SendDeleteHealthCheckMetric(solution, keepItems);
		}

		[Route("")]
		[LegacyExceptionFilter]
		[HttpGet]
		public IEnumerable<WebApiObject> GetInstalledSolutions([FromUri] CollectionQuery query)
		{
			appContext.Master.Solutions.Authorise();

			var handler = new CollectionQueryHandler<Models.WebApi.Solution, Models.Master.Solution>(master, new SolutionMapper());
			var result = handler.Handle(query);

			// The handler's total count goes into the enumerable headers, and the body carries
			// only the mapped results.
			LegacyBaseApiController.AddEnumerableHeaders(handler.Decoration.TotalCount, null);
			return result;
		}
	}
}
