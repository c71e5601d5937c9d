/*
 * Handles dashboard widget queries, where the widget supplies the database and run-as name,
 * caching is bypassed and nothing is logged. Before running, it checks that the querying user may
 * view the dashboard holding the widget. Both constructors look up the stored widget entity by ID,
 * which also supplies the optional dashboard link passed to the table.
 */
using System;
using System.Web.Mvc;
using Dorlavex.Cache;
using Dorlavex.Controllers;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.QueryExecution;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Widget = Dorlavex.Master.Models.Widget;

namespace Dorlavex.Models
{
    public class WidgetQueryHandler : AbstractQueryHandler
    {
        #region Public Constructors

        public WidgetQueryHandler(
            QueryController controller,
            QueryXml queryXml,
            Widget widget,
            TableRequest tableRequest = null)
            : base(controller, queryXml, widget?.DatabaseID, tableRequest)
        {
            if (widget == null)
                throw new ArgumentException("widget");

            Widget = widget;
            // Stored widget entity found by the passed widget's ID. Its line's dashboard drives
            // the permission check, and its LinkToDashboard value drives DashboardLinkID.
            WidgetEntity = controller.master.Widgets.Find(Widget.ID);
        }

        public WidgetQueryHandler(
            AppContext appContext,
            DorlavexMaster dorlavexMaster,
            UrlHelper urlHelper,
            QueryXml queryXml, 
            Widget widget, 
            TableRequest tableRequest = null)
            : base(appContext, dorlavexMaster, urlHelper, queryXml, widget?.DatabaseID, tableRequest)
        {
            if (widget == null)
                throw new ArgumentException("widget");

            Widget = widget;
            WidgetEntity = dorlavexMaster.Widgets.Find(Widget.ID);
        }
        #endregion Public Constructors

        #region Public Properties

        public Widget Widget { get; private set; }

        #endregion Public Properties

        #region Protected Properties

        protected override CachePolicy CachePolicy => CachePolicy.Bypass;

        /// <summary>
        /// Gives a link target only when LinkToDashboard is positive, so 7 gives 7 while 0 or a
        /// negative value gives null.
        /// </summary>
        protected override int? DashboardLinkID
        {
            get
            {
                var dashboardLinkID = WidgetEntity.LinkToDashboard;
                return dashboardLinkID > 0 ? dashboardLinkID : (int?)null;
            }
        }

        /// <summary>
        /// Name of the linked dashboard, or null when there is no link or no dashboard with that ID
        /// is found.
        /// </summary>
        protected override string DashboardLinkName => DashboardLinkID != null
            ? DorlavexMaster.Dashboards.Find(DashboardLinkID.Value)?.Name
            : null;

        protected override string IncomingRunAsUsername => Widget.WidgetXml.RunAs?.Trim();

        protected override bool ShouldLogDatabaseActivity => false;

        protected override bool ShouldLogQuery => false;

        #endregion Protected Properties

        #region Private Properties

        private Master.Widget WidgetEntity { get; }

        #endregion Private Properties

        #region Protected Methods

        /// <summary>
        /// Runs the base hook, then throws when the querying user entity, rather than the run-as
        /// user, is not authorised for the widget's dashboard.
        /// </summary>
        protected override void HandlerSpecificChecks()
        {
            base.HandlerSpecificChecks();

            if (!WidgetEntity.Line.Dashboard.IsAuthorised(QueryUserEntity))
            {
                throw new Exception(Language.YouAreNotAuthorisedToViewThisWidget);
            }
        }
        #endregion Protected Methods
    }
}
