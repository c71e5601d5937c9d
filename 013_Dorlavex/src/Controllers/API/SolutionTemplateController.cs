/*
 * Web API endpoints under api/solutions install a solution, upgrade an installed one, and generate
 * the mapping a submitted solution needs. Install and Upgrade share one routine. It picks the
 * context call by whether a solution ID was given, logs and rethrows failures, and reports a
 * health-check metric with the outcome either way. The solution context falls back to the
 * application's master solutions unless the internal constructor supplies one. The unified logger
 * is built from the injected provider on first use.
 */
using System;
using System.Net;
using System.Web.Http;
using System.Web.Http.Results;
using Newtonsoft.Json;
using NLog;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Logging.Unified;
using Dorlavex.Master.Helpers.Solution;
using Dorlavex.Models.API;
using Dorlavex.Models.Mappers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Models.SolutionTemplates;
using Dorlavex.Models.WebApi;
using Dorlavex.Security;
using Dorlavex.SharedModels;
using Shared.Context;
using Shared.Exceptions;
using Shared.Web.ActionFilters;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/solutions")]
	[DorlavexExceptionFilter]
	public class SolutionTemplateController : BaseApiController
	{
		private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

		private readonly IAuthorisationRequestor _authorisationUser;
		private readonly ISendInstallOrUpgradeSolutionMetric _sendInstallOrUpgradeSolutionMetric;
		private ISolutionContext _solutionContext;
		/// <summary>
		/// Returns the injected context when one was set, otherwise the application's master
		/// solutions context on each access. The init accessor allows it to be set only during
		/// construction.
		/// </summary>
		private ISolutionContext SolutionContext { get => _solutionContext ?? AppContext.Master.Solutions; init => _solutionContext = value; }


		private IUnifiedLogger _iUnifiedLogger;
		/// <summary>
		/// Built once, on first use, from the provider and the class's static NLog logger. Within
		/// this class it is used only when an install or upgrade fails.
		/// </summary>
		private IUnifiedLogger UnifiedLogger => _iUnifiedLogger ??= UnifiedLoggerProvider.Create(s_logger);

		private IUnifiedLoggerProvider UnifiedLoggerProvider { get; }

		public SolutionTemplateController(IAuthorisationRequestor authorisationUser,
			ISendInstallOrUpgradeSolutionMetric sendInstallOrUpgradeSolutionMetric,
			IUnifiedLoggerProvider unifiedLoggerProvider)
		{
			_authorisationUser = authorisationUser;
			_sendInstallOrUpgradeSolutionMetric = sendInstallOrUpgradeSolutionMetric;
			UnifiedLoggerProvider = unifiedLoggerProvider;
		}

		/// <summary>
		/// Lets a caller supply its own solution context in place of the application default, after
		/// running the public constructor.
		/// </summary>
		internal SolutionTemplateController(IAuthorisationRequestor authorisationUser,
			ISendInstallOrUpgradeSolutionMetric sendInstallOrUpgradeSolutionMetric,
			IUnifiedLoggerProvider unifiedLoggerProvider, ISolutionContext solutionContext)
			: this(authorisationUser, sendInstallOrUpgradeSolutionMetric, unifiedLoggerProvider)
		{
			SolutionContext = solutionContext;
			UnifiedLoggerProvider = unifiedLoggerProvider;
		}

		[HttpPost]
		[Route("install")]
		public IHttpActionResult Install(ApiSolutionInstall solutionToInstall)
		{
			return InstallOrUpgradeSolution(solutionToInstall);
		}

		[HttpPost]
		[Route("{solutionId}/upgrade")]
		public IHttpActionResult Upgrade(int solutionId, ApiSolutionInstall solutionToInstall)
		{
			return InstallOrUpgradeSolution(solutionToInstall, solutionId);
		}

		private IHttpActionResult InstallOrUpgradeSolution(ApiSolutionInstall solutionToInstall, int? solutionId = null)
		{
			// A null solutionId means install. Upgrade always passes an ID, so it takes the other
			// branch.
			var isInstall = solutionId == null;

			var wasSuccessful = false;

			try
			{
				if (isInstall)
					SolutionContext.Install(solutionToInstall.Solution, solutionToInstall.Mapping);
				else
					SolutionContext.Upgrade(solutionId.Value, solutionToInstall.Solution, solutionToInstall.Mapping);

				// Set only after the context call returns, so the metric sent in finally reports
				// false for any exception.
				wasSuccessful = true;
			}
			catch (Exception ex)
			{
				var installOrUpgrade = isInstall ? "install" : "upgrade";
				UnifiedLogger.LogException($"Failed to {installOrUpgrade} solution", ex);
				// A bare throw rethrows the original exception with its stack trace once it has
				// been logged.
				throw;
			}
			finally
			{
				// Runs on success and failure alike. The third argument records whether a mapping
				// came with the request.
				_sendInstallOrUpgradeSolutionMetric.SendCreateHealthCheckMetric(solutionToInstall.Solution,
					(isInstall ? "Solution Install" : "Solution Upgrade"), solutionToInstall.Mapping != null,
					wasSuccessful);
			}

			// Success yields 204 No Content with no body.
			return new StatusCodeResult(HttpStatusCode.NoContent, this);
		}

		[HttpPost]
		[Route("mapping")]
		public IHttpActionResult GetSolutionMapping(Dorlavex.Master.Models.Solutions.Solution newSolution)
		{
			// Only users holding Administration_Solutions may generate mappings. Everyone else
			// gets NotAuthorisedException before any work is done.
			if (!_authorisationUser.IsAuthorised("Administration_Solutions"))
			{
				throw new NotAuthorisedException();
			}

			var result = new SolutionMappingGenerator(newSolution);

			// A solution that needs no mappings gets a 400 with a localized message rather than an
			// empty mapping.
			if (!result.HasMappingToGenerate)
			{
				return BadRequest(MultiLingual.LanguageResources.Language
					.TheSubmittedSolutionDoesNotNeedMappings);
			}

			return Ok(new ApiSolutionMapping
			{
				Solution = newSolution,
				Mapping = result.GetMapping()
			});
		}
	}
}
