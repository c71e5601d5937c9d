/*
 * Renders the administration page for editing an existing sync view or creating a new one. It
 * fills a StandardViewModel with the view, its source ID and whether that source has linked
 * solutions, plus the style and script bundles the page needs.
 */
using System;
using System.Web.Mvc;
using Dorlavex.Controllers;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.ViewModels;
using Shared.Exceptions;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class SyncViewController : Base2Controller
    {
        [HttpGet]
        public ActionResult Index(int? id, int? sourceID)
        {
            var model = new StandardViewModel(AppContext, true, true, false);

            // An id of null or 0 means a new view is being created.
            if (id != null && id != 0)
            {
                // We're editing existing
                var view = AppContext.Master.Items.GetByID(id.Value);
                model.PageTitle = view.Name;
                model.KeyValues.Add("syncView", view);
                // When editing, the source ID is taken from the stored view, so any sourceID the
                // caller passed is replaced.
                sourceID = view.SourceID;
            }
            else
            {
                // We're creating new
                if (sourceID is null)
                {
                    // A new view needs a source to belong to, so a missing sourceID is rejected
                    // before any further lookups.
                    throw new NotValidException();
                }
                model.PageTitle = MultiLingual.LanguageResources.Language.NewView;
            }

            var hasLinkedSolutions = AppContext.Master.SolutionsRepository.HasLinkedSolutions(SyncSourceId.From(sourceID.Value));
            model.KeyValues.Add("sourceHasLinkedSolutions", hasLinkedSolutions);

            model.KeyValues.Add("sourceID", sourceID);

            model.StylesheetBundleNames.Add("shared-dorlavexSqlEditor");
            model.StylesheetBundleNames.Add("administration-syncView-index");
            model.StylesheetBundleNames.Add("shared-sync-view");
            model.ScriptBundleNames.Add("views-shared-dorlavexSqlEditor");
            model.ScriptBundleNames.Add("views-shared-sync-view");
            model.ScriptBundleNames.Add("views-administration-syncView-index");
            model.BodyClasses.Add("loading-overlay");
            model.BodyClasses.Add("js-tab-page");
            return View(STANDARD_VIEW_NAME, model);
        }
    }
}
