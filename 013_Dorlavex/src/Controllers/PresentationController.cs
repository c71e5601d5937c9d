/*
 * Serves the presentation page when the walkthrough feature flag is on. Index loads the
 * presentation, wraps it in a PresentationViewModel, and builds a standard Razor view model
 * holding the presentation JSON, script and stylesheet bundles and a body class. It then awaits
 * the app assets for the configured branch, stores them on the presentation view model and renders
 * the standard view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Newtonsoft.Json;
using Dorlavex.Models;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Mappers;

using Dorlavex.Controllers.Handlers;
using Dorlavex.Constants;
using Dorlavex.Database;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.WebApi;
using Dorlavex.ViewModels;
using Dorlavex.Master.Repositories;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers
{
	public class PresentationController : Base2Controller
	{
		#region "Constructor and properties"

		public PresentationController
			(
				IFeatureFlagRepository featureFlagRepository,
				ISystemSettingRepository systemSettingsRepository,
				IPresentationContext presentationContext,
				IGlobalIdentifierLookup globalIdentifierLookup
			)
		{
			FeatureFlagRepository = featureFlagRepository;
			SystemSettingsRepository = systemSettingsRepository;
			PresentationContext = presentationContext;
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		private IFeatureFlagRepository FeatureFlagRepository { get; }
		private ISystemSettingRepository SystemSettingsRepository { get; }
		private IPresentationContext PresentationContext { get; }
		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

		#endregion

		[HttpGet]
		public async Task<ActionResult> Index(int id)
		{
			// With the flag off the action returns null, which MVC renders as an empty response.
			if (!FeatureFlagRepository.Feature_FSWalkthroughs)
			{
				return null;
			}
			// The query result cache is cleared before the presentation loads, so cached query
			// results are not reused for this page.
			AppContext.Cache.QueryResultCache.Clear();
			var presentation = PresentationContext.GetByID(id);
			var pvm = new PresentationViewModel(master, presentation);

			var svmf = CreateStandardViewModelFactory();
			var svm = svmf.CreateStandardViewModelForRazorView(pvm, "_Index");
			svm.PageTitle = pvm.Name;
			svm.KeyValues.Add("PresentationJson", pvm.PresentationJson(GlobalIdentifierLookup));
			svm.ScriptBundleNames.AddRange(new[] {
				"models-queryXml",
				"chart-api",
				"models-dataSources",
				"models-collaboration",
				"views-shared-query",
				"views-presentation-index"
				});
			svm.ScriptBundleNames.Add("dorlavex-presentations-js2");
			svm.StylesheetBundleNames.Add("presentation");
			svm.BodyClasses.Add("presentation-body");

			// The assets are attached to pvm after svm has already been created from it.
			var FSAppAssets = await new GetFsAppAssets().Handle(new GetFsAssetsQuery()
			{
				AppContext = AppContext,
				FSAppBranchIdentifier = SystemSettingsRepository.FSAppBranchIdentifier,
			}
			);
			pvm.FsAppAssets = FSAppAssets;

			return View(STANDARD_VIEW_NAME, svm);
		}
	}
}
