/*
 * Serves REST endpoints for rebate projects: clone, delete, create, update, a check for posted
 * transactions, and a paged list of a user's projects. The list path resolves the user ID and runs
 * the authorisation helper with a warning-log callback. It then renames one sort key, queries a
 * filtered page, writes the total count into the response headers and maps each project to
 * ApiProject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using NLog;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Identity;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Models;
using Shared.Extensions;
using Shared.Helpers;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Controllers.API.Rebates
{
	[RoutePrefix("rebates/api/projects")]
	public class ProjectsController : BaseApiController
	{
		/// <summary>
		/// Used only for the warning logged when the project-list authorisation check fails.
		/// </summary>
		private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

		public ProjectsController(IUserAuthoriser userAuthoriser, IFeatureFlagRepository featureFlagRepository)
		{
			UserAuthoriser = userAuthoriser;
			FeatureFlagRepository = featureFlagRepository;
		}

		private IUserAuthoriser UserAuthoriser { get; }

		private IFeatureFlagRepository FeatureFlagRepository { get; }

		/// <summary>
		/// Extends Project with groups, an optional schedule and the resolved database name for API
		/// output.
		/// </summary>
		public class ApiProject : Project
		{
			public IEnumerable<Group> Groups { get; set; }

			public Schedule Schedule { get; set; }

			public bool ShouldSerializeItems()
			{
				return Schedule != null;
			}

			public string DatabaseName { get; set; }
		}

		[HttpPost, Route("{id}/clone")]
		public Project Clone(int id, [FromBody] ClonedProjectParameters clonedProjectParameters)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			// The project is cloned first so that its new ID can be written into the parameters
			// used to clone the rebates. Groups are cloned before rebates.
			var project = AppContext.Rebates.Project.Clone(id, clonedProjectParameters.Name);
			clonedProjectParameters.ID = project.ID;
			AppContext.Rebates.Group.CloneAllForProject(id, project.ID);
			AppContext.Rebates.Rebate.CloneAllForProject(id, clonedProjectParameters);
			return project;
		}

		[HttpDelete, Route("{id}")]
		public void Delete(int id)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			AppContext.Rebates.Project.Delete(id);
		}

		[HttpGet, Route("~/rebates/api/users/{userID}/projects")]
		public IEnumerable<ApiProject> GetProjects(GlobalIdentifier userID, ActiveView? view = null, string search = null, bool includeSchedule = false,
						string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			// The resolved ID feeds the authorisation check, the warning log and the query.
			Dorlavex.Identity.UserId resolvedUserId = LookupUserId(userID);

			// The helper gets the check, a callback that logs the organisation, the requesting
			// username and the requested user ID, and the feature flag.
			LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
				() => UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId),
				() => Logger.Warn("rebates/api/users/userID/projects endpoint accessed without required auth (STAR-380) " +
					"Org: {organisation.id} Requesting user: {username} Requested user ID: {user.id}",
					AppContext.Organisation.ID,
					AppContext.Username,
					resolvedUserId
				),
				FeatureFlagRepository.Feature_LegacyApiAuthN
			);

			// "ScheduleFrequency" in any letter case becomes "RBTSchedule.Frequency"; a null
			// sortColumn stays null because of ?.
			if (sortColumn?.ToLower() == "schedulefrequency")
			{
				sortColumn = "RBTSchedule.Frequency";
			}

			var pageRequest = new PageRequest
			{
				SortColumn = sortColumn,
				SortDescending = sortDescending,
				Skip = skip,
				Take = take
			};

			// A missing view falls back to the enum's default value.
			return ProjectQueryResponse(resolvedUserId, view.GetValueOrDefault(), search, pageRequest, includeSchedule);
		}

		[HttpPost]
		public Project Post(Project setup)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			AppContext.Rebates.Project.Create(setup);
			// The response is the project as read back by setup.ID after Create, not the posted
			// object itself.
			return AppContext.Rebates.Project.GetByID(setup.ID);
		}

		[HttpGet, Route("~/rebates/api/projects/{id}/has-posted-transactions")]
		public bool ProjectHasPostedTransactions(int id)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			return AppContext.Rebates.Project.ProjectHasPostedTransactions(id);
		}

		[HttpPut, Route("{id}")]
		public Project Put(int id, [FromBody] Project setup)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			// The route ID overrides any ID sent in the body.
			setup.ID = id;
			AppContext.Rebates.Project.Update(setup, true);
			return AppContext.Rebates.Project.GetByID(id);
		}

		private ApiProject ContextToApi(Project project, bool includeSchedule)
		{
			var target = new ApiProject();
			// Base Project values are copied across. The database name is looked up only when
			// DatabaseId is set, and the schedule only when requested, which costs one extra
			// lookup per project.
			target.CopyProperties(project);
			if (project.DatabaseId.HasValue)
			{
				target.DatabaseName = DatabaseUtilities.GetNameFromID(project.DatabaseId.Value, AppContext.Master);
			}

			if (includeSchedule)
			{
				target.Schedule = AppContext.Rebates.Schedule.GetByProjectID(project.ID);
			}

			return target;
		}

		private IEnumerable<ApiProject> ProjectQueryResponse(UserId userID, ActiveView view, string search, PageRequest pageRequest, bool includeSchedule)
		{
			var result = AppContext.Rebates.Project.GetFilteredAndSorted(userID.Value, view, search, pageRequest);
			// The header carries the full match count while the body holds only the requested
			// page. Select is lazy, so ContextToApi runs as the result is enumerated.
			AddEnumerableHeaders(result.TotalCount);
			return result.Results.Select(p => ContextToApi(p, includeSchedule));
		}
	}
}
