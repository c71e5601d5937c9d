/*
 * Lets clients create, update, revert and list SQL views that are stored as items, recording each
 * change in the sync view history. Every action first asks the single source authoriser for write
 * or read permission with views. A posted item counts as a view when its SQL is set, and a stored
 * item when IsView is true. Type is set to View before each save. History entries take the comment
 * from the request body and the session principal's name, which can be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using Dorlavex.Master.Contexts.Histories;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.Exceptions;
using Shared.Extensions;
using Item = Dorlavex.Sync.CrossRuntime.WebApi.ItemDto;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/views")]
    public class ViewsController : BaseApiController
    {
        public ViewsController(ISyncViewHistoryContext syncViewHistoryContext, ISourceAuthoriserContext sourceAuthoriserContext, ISessionPrincipalProvider sessionPrincipalProvider)
        {
            SyncViewHistoryContext = syncViewHistoryContext;
            SourceAuthoriserContext = sourceAuthoriserContext;
            this.SessionPrincipalProvider = sessionPrincipalProvider;
        }

        private ISyncViewHistoryContext SyncViewHistoryContext { get; }
        private ISourceAuthoriserContext SourceAuthoriserContext { get; }
        private ISessionPrincipalProvider SessionPrincipalProvider { get; }

        [HttpPost]
        [Route("")]
        public Item CreateViewToSource(ViewWithComment model)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithViews();

            // A non-null SQL is the only check that the posted item is a view.
            if (model.SQL == null)
            {
                throw new BadRequestException("Item model is not a View");
            }

            model.Type = "View";

            AppContext.Master.Items.Create(model);
            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            SyncViewHistoryContext.CreateFromSyncView(model, model.Comment, principal?.Name);
            // The response is read back by the model's ID after creation, not taken from the
            // posted model.
            return AppContext.Master.Items.GetByID(model.ID);
        }

        [HttpPut]
        [Route("{viewID}")]
        public Item UpdateView(int viewID, ViewWithComment newModel)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithViews();

            var item = AppContext.Master.Items.GetByID(viewID);
            if (!item.IsView)
            {
                throw new BadRequestException("Item to update is not a View");
            }

            if (newModel.SQL == null)
            {
                throw new BadRequestException("New Item model is not a View");
            }

            newModel.Type = "View";
            // The route ID overwrites any ID in the body, so the update always targets the item
            // from the URL.
            newModel.ID = viewID;

            AppContext.Master.Items.Update(newModel);
            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            // History is written after the update. It receives the new model and the item fetched
            // before the update, so both the old and new SQL are available to it.
            SyncViewHistoryContext.CreateFromSyncViewUpdate(newModel, item, newModel.Comment, principal?.Name);
            return AppContext.Master.Items.GetByID(newModel.ID);
        }

        [HttpPut]
        [Route("{viewID}/sync-view-histories/{historyID}")]
        public Item Put(int viewID, int historyID, [FromBody]RevertBody revertBody)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithViews();

            var originalView = AppContext.Master.Items.GetByID(viewID);
            if (!originalView.IsView)
            {
                throw new BadRequestException("Item to revert is not a View");
            }

            // Only the SQL comes from the history entry, and every other property is copied from
            // the current view.
            var newSql = SyncViewHistoryContext.GetByID(historyID).SQL;
            var view = new Item();
            view.CopyProperties(originalView, null, null, null);
            view.SQL = newSql;
            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            // Unlike UpdateView, history is written here before the item is updated.
            SyncViewHistoryContext.CreateFromSyncViewUpdate(view, originalView, revertBody.Comment, principal?.Name);
            AppContext.Master.Items.Update(view);
            return AppContext.Master.Items.GetByID(view.ID);
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<Item> GetAllViewsWithMostRecentVersion()
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseReadActionWithViews();

            // The IsView filter is applied to whatever GetAll returns, after all items are
            // fetched.
            return AppContext.Master.Items.GetAll().Where(item => item.IsView);
        }

        public class ViewWithComment : Item
        {
            public string Comment { get; set; }
        }

        public class RevertBody
        {
            public string Comment { get; set; }
        }
    }
}
