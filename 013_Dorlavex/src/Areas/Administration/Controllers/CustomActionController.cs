/*
 * Builds the administration page for viewing or creating a custom action, and picks the
 * authorisation check by whether an id is given. With an id, it loads the action, rejects actions
 * tied to a solution, and hides the code from anyone who is not a super user. Without an id, it
 * asks for super user authorisation and titles the page for a new action. Both paths then add the
 * distinct groups, the page bundles and, when a feature flag is on, HTML fetched from an external
 * frontend, before rendering the shared standard view.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using CSharpFunctionalExtensions;
using Dorlavex.Controllers;
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Models.Helpers;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;
using Dorlavex.SharedModels;
using Dorlavex.ViewModels;
using Shared.Exceptions;

namespace Dorlavex.Areas.Administration.Controllers
{
	public class CustomActionController : Base2Controller
	{
		public CustomActionController(IAuthorisationRequestor authorisationRequestor)
		{
			AuthorisationRequestor = authorisationRequestor;
		}

		private IAuthorisationRequestor AuthorisationRequestor { get; }

		[HttpGet]
		public async Task<ActionResult> Index(int? id)
		{
			var viewModel = new StandardViewModel(AppContext, true, true, false);

			if (id != null)
			{
				// Authorisation is requested before the record is read.
				AuthorisationRequestor.AuthorisePrivilegedUser();

				var customAction = AppContext.Master.CustomActions.GetByID((int)id);

				// Any action with a SolutionID is refused here, even for a super user, so only
				// actions without one reach the page.
				if (customAction.SolutionID.HasValue)
				{
					throw new NotAuthorisedException();
				}

				if (!AuthorisationRequestor.IsSuperUser())
				{
					// The loaded object's Code is replaced before it goes into the view model, so
					// callers who are not super users get a placeholder instead of the script.
					customAction.Code = "// Custom action code cannot be edited.";
				}

				viewModel.PageTitle = customAction.Name;
				viewModel.KeyValues.Add("customAction", customAction);
			}
			else
			{
				AuthorisationRequestor.AuthoriseSuperuser();

				viewModel.PageTitle = Language.NewCustomAction;
			}

			var groups = AppContext.Master.CustomActions.GetDistinctGroups();
			viewModel.KeyValues.Add("groups", groups);

			viewModel.StylesheetBundleNames.Add("shared-dorlavexSqlEditor");
			viewModel.StylesheetBundleNames.Add("administration-customAction");
			viewModel.ScriptBundleNames.Add("views-administration-customAction-index");
			viewModel.ScriptBundleNames.Add("views-shared-dorlavexSqlEditor");
			viewModel.ScriptBundleNames.Add("shared-schedule-js2");
			viewModel.BodyClasses.Add("loading-overlay");
			viewModel.BodyClasses.Add("js-tab-page");

			// When the flag is off, this is None, and the chain below falls through to empty head
			// and body HTML.
			var frontendBaseUrl = AppContext.Master.FeatureFlagRepository.Feature_CustomActionConfigEditor
				? Maybe<string>.From(GetFrontendAssetsUrl.LoadBaseUrl())
				: Maybe<string>.None;

			// Each Map step runs only when a base URL exists: base URL to page URL to a loading
			// task. Or supplies a completed task with empty strings for None, so GetValueOrThrow
			// always has a task to await.
			var externalAssetContent = await frontendBaseUrl
				.Map(baseUrl => ExternalFrontendPages.DorlavexConnectConfigComponent.GetPageUrl(baseUrl))
				.Map(pageUrl => new LoadExternalAssets().Handle(new LoadExternalAssetsQuery { BaseUrl = pageUrl }))
				.Or(Task.FromResult(new LoadedAssetContent { Head = "", Body = "" }))
				.GetValueOrThrow();

			viewModel.ExternalAssetsHeadHtml = externalAssetContent.Head;
			viewModel.ExternalAssetsBodyHtml = externalAssetContent.Body;

			return View("StandardView", viewModel);
		}
	}
}
