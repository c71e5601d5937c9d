/*
 * Provides two anonymous probe endpoints: ok always answers 204 No Content, and status reports a
 * connection flag.
 */
using System.Net;
using System.Web.Http;
using Dorlavex.Models.Master;
using Shared.Web.ActionFilters;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/healthcheck")]
	[AllowAnonymous]
	[OverrideAuthentication]
	[OperationNaming]
	public class HealthCheckController : ApiController
	{
		[Route("ok")]
		public IHttpActionResult GetOk()
		{
			return StatusCode(HttpStatusCode.NoContent);
		}

		[Route("status")]
		public StatusResource GetStatus()
		{
			// Because && short-circuits, IsConnected is not called when Cloudy.Is is false, and
			// Connected is then false.
			return new StatusResource
			{
				Connected = Cloudy.Is && Cloudy.IsConnected()
			};
		}

		public class StatusResource
		{
			public bool Connected { get; set; }
		}
	}
}
