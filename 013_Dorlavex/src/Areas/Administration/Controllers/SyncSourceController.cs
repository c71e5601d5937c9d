/*
 * Serves the administration pages for editing a sync source and its post-sync actions. Each action
 * builds a StandardViewModel, fills its KeyValues with data for the client scripts, adds style and
 * script bundles, and renders the shared standard view. Index checks read or create permission
 * through the injected source authoriser before it loads anything, then adds the source's DTO,
 * flags describing its kind, the linked-solutions flag and the full owner list. PostSyncAction
 * uses the injected post-sync action service either to load an existing action or to validate the
 * type for a new one, then adds the console-password and linked-solutions flags for the source.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Controllers;
using Dorlavex.Controllers.API;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Models.WebApi;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.ViewModels;
using Shared.Exceptions;
using Vogen;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class SyncSourceController : Base2Controller
    {
        /// <summary>
        /// Used by PostSyncAction to load an existing action by source ID and action ID.
        /// </summary>
        private IPostSyncActionService PostSyncActionService { get; }
        /// <summary>
        /// Its single-source authoriser gates Index before any source data is read.
        /// </summary>
        private ISourceAuthoriserContext SourceAuthoriserContext { get; }

        public SyncSourceController(IPostSyncActionService postSyncActionService, ISourceAuthoriserContext sourceAuthoriserContext)
        {
            PostSyncActionService = postSyncActionService;
            SourceAuthoriserContext = sourceAuthoriserContext;
        }

        [HttpGet]
        public ActionResult Index(int? id)
        {
            // If we're not creating a '-1' id was supplied..
            if (id.HasValue)
            {
                // Authorisation runs first, so a caller without read access fails before the
                // source is fetched or any model data is built.
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(id.Value);
            }
            else
            {
                //If we are creating we need to check if we can even create a source at all..
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseCreate();
            }

            var model = new StandardViewModel(AppContext, true, true, false);

            // Stays false when creating, since a source that does not exist yet has no ID to look
            // up linked solutions for.
            var hasLinkedSolutions = false;

            if (id.HasValue)
            {
                var source = AppContext.Master.Sources.GetByID(id.Value);
                var sourceDto = SourcesController.ContextToApi(AppContext, source, new ApiSourceRequest
                {
                    IncludeOwners = true,
                    IncludeIsAPersonalSource = true
                });
                model.PageTitle = sourceDto.Name;
                model.KeyValues.Add("source", sourceDto);
                // The match is an exact, case-sensitive comparison on the name rather than on the
                // type, so only a source named exactly "Shared User Uploads" sets this flag.
                model.KeyValues.Add("isSharedUserUploadSource", string.Equals(sourceDto.Name, "Shared User Uploads"));
                model.KeyValues.Add("isUserUploadSource", sourceDto.Type == "UserUpload");
                model.KeyValues.Add("isStagingSource", sourceDto.Type == "Staging");
                model.KeyValues.Add("isAPersonalSource", sourceDto.IsAPersonalSource);
                hasLinkedSolutions = AppContext.Master.SolutionsRepository.HasLinkedSolutions(SyncSourceId.From(id.Value));
            }
            else
            {
                model.PageTitle = MultiLingual.LanguageResources.Language.Source;
            }

            model.KeyValues.Add("hasLinkedSolutions", hasLinkedSolutions);

            // Every user is read through the call that skips authorisation and mapped to an owner
            // entry, whether a source is being created or edited.
            var owners = AppContext.Master.Users
                .WithoutAuth_GetAll()
                .Select(OwnerConverters.FromContextUser);
            model.KeyValues.Add("owners", owners);

            model.StylesheetBundleNames.Add("shared-dorlavexSqlEditor");
            model.StylesheetBundleNames.Add("administration-syncSource-index");
            model.StylesheetBundleNames.Add("shared-sync-view");

            model.ScriptBundleNames.Add("views-shared-dorlavexSqlEditor");
            model.ScriptBundleNames.Add("views-shared-sync-view");
            model.ScriptBundleNames.Add("views-administration-syncSource-index");
            model.ScriptBundleNames.Add("administration-syncSource-index-js2");
            model.BodyClasses.Add("loading-overlay");
            model.BodyClasses.Add("js-tab-page");
            return View(STANDARD_VIEW_NAME, model);
        }

        [HttpGet]
        public ActionResult PostSyncAction(int sourceId, int actionId, string type)
        {
            var model = new StandardViewModel(AppContext, true, true, false);

            // A non-zero actionId means an existing action, and zero means a new one.
            if (actionId != 0)
            {
                if (!string.IsNullOrEmpty(type))
                {
                    // An existing action's type comes from its stored record, so a supplied type
                    // is rejected rather than silently overridden.
                    throw new BadRequestException("Cannot supply type for existing action");
                }

                var postSyncAction = PostSyncActionService.Get(sourceId, actionId);
                type = postSyncAction.Type;
                model.PageTitle = postSyncAction.Name;
                model.KeyValues.Add("syncScript", postSyncAction);
            }
            else
            {
                if (string.IsNullOrEmpty(type))
                {
                    // A new action with no type falls back to the Staging type.
                    type = PostSyncActionType.Staging.Value;
                }

                try
                {
                    // Called only to validate the type, because the returned value is discarded
                    // and the raw string goes into the model. An unknown type raises the
                    // validation exception, which is rethrown as a bad request.
                    PostSyncActionType.From(type);
                }
                catch(ValueObjectValidationException e)
                {
                    throw new BadRequestException(e.Message);
                }
                
                model.PageTitle = MultiLingual.LanguageResources.Language.NewPostSyncAction;
            }

            model.KeyValues.Add("type", type);

            // If CloudContext is null the whole chain yields null, so the flag is false instead of
            // throwing.
            var isConsolePasswordSet = !string.IsNullOrEmpty(AppContext.CloudContext?.Settings.Modify_Settings_Password);
            model.KeyValues.Add("isConsolePasswordSet", isConsolePasswordSet);

            var sourceHasLinkedSolutions = AppContext.Master.SolutionsRepository.HasLinkedSolutions(SyncSourceId.From(sourceId));
            model.KeyValues.Add("sourceHasLinkedSolutions", sourceHasLinkedSolutions);

            model.KeyValues.Add("sourceID", sourceId);

            model.StylesheetBundleNames.Add("shared-dorlavexSqlEditor");
            model.StylesheetBundleNames.Add("administration-syncScript-index");

            model.ScriptBundleNames.Add("views-shared-dorlavexSqlEditor");
            model.ScriptBundleNames.Add("views-administration-syncScript-index");
            model.BodyClasses.Add("loading-overlay");
            model.BodyClasses.Add("js-tab-page");
            return View(STANDARD_VIEW_NAME, model);
        }
    }
}
