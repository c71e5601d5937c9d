/*
 * Serves table data for one widget on a dashboard, both to signed-in users and to anonymous
 * viewers of an externally shared dashboard. Handle loads the dashboard and the widget. When the
 * query says the user is not signed in, it checks three things: the dashboard has an ExternalID,
 * the widget belongs to that dashboard, and the submitted query matches the stored widget. It then
 * impersonates the dashboard's owner. Both paths build a WidgetQueryHandler through the
 * QueryHandler factory and return its TableResult as a DatabaseDataResult.
 */
using System;

using Dorlavex.Controllers.API.Databases.Query;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Widget = Dorlavex.Master.Models.Widget;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;

using Shared.CQS;

namespace Dorlavex.Models.QueryExecution
{
    public class GetFsDashboardDatabaseResultQueryHandler : IQueryHandler<GetFsDashboardDatabaseResultQuery, DatabaseDataResult>
    {
        public GetFsDashboardDatabaseResultQueryHandler(
            AppContext appContext,
            DorlavexMaster master,
            IDashboardContext dashboards,
            IWidgetContext widgets
            )
        {
            AppContext = appContext;
            Master = master;
            Dashboards = dashboards;
            Widgets = widgets;

            // The factory is fixed here and exposed only through a private getter, so it cannot be
            // replaced from outside. Each call builds a WidgetQueryHandler with a fresh UrlHelper.
            QueryHandler = (
                AppContext appContextParam,
                DorlavexMaster masterParam, 
                QueryXml query,
                Widget widget,
                TableRequest tableRequest
            ) => new WidgetQueryHandler(appContextParam, masterParam, new System.Web.Mvc.UrlHelper(), query, widget, tableRequest);
        }

        public AppContext AppContext { get; set; }
        public DorlavexMaster Master { get; set; }
        public IDashboardContext Dashboards { get; }
        public IWidgetContext Widgets { get; }
        Func<AppContext, DorlavexMaster, QueryXml, Widget, TableRequest, AbstractQueryHandler> QueryHandler { get; }

        bool IsExternalAccessAllowed(IExternalAccessible entity)
        {
            return (entity.ExternalID != null);
        }

        public DatabaseDataResult Handle(GetFsDashboardDatabaseResultQuery resultQuery)
        {
            var dashboard = Dashboards.GetByID(resultQuery.DashboardID, true, true);
            var widget = Widgets.GetByID(resultQuery.WidgetID);
            // Signed-in requests skip all three checks and the impersonation, relying on
            // IsUserSignedIn as set on the incoming query.
            if (!resultQuery.IsUserSignedIn)
            {
                if (!IsExternalAccessAllowed(dashboard))
                {
                    throw new Exception(Language.YouAreNotAuthorisedToViewThisDashboard);
                }

                // The widget's dashboard lookup must return this dashboard. If the lookup finds
                // none, ?. yields null, which never equals dashboard.ID, so the request is
                // refused.
                if (AppContext.Master.DashboardRepository.GetByWidgetId(widget.ID)?.ID != dashboard.ID)
                {
                    throw new Exception(Language.YouAreNotAuthorisedToViewThisWidget);
                }

                if(!Widgets.IsWidgetQueryMatchPersistedWidget(resultQuery.Query, widget))
                {
                    throw new Exception(Language.UnauthorisedQueryModification);
                }
                // Only anonymous requests run as the dashboard owner. Signed-in requests leave the
                // current identity unchanged here.
                var user = AppContext.Master.DashboardRepository.GetOwner(dashboard.ID);
                AppContext.Master.ImpersonateForQuery(user);
            }

            var tableRequest = new TableRequest
            {
                level = resultQuery.Level,
                levelFilters = resultQuery.LevelFilters,
                useCustomSortOrder = resultQuery.UseCustomSortOrder
            };
            var queryHandler = QueryHandler(AppContext, Master, resultQuery.Query, widget, tableRequest);

            // Any outcome other than a successful TableResult ends in the generic exception below,
            // including a result carrying error details. No DatabaseDataErrorResult is produced
            // here.
            if (queryHandler.Result.Succeeded)
            {
                if (queryHandler.Result.Result is TableResult tableResult)
                {
                    return DatabaseDataResult.FromTableResult(tableResult);
                }
            }

            throw new Exception("Query failed.");
        }
    }

    /// <summary>
    /// Extends the shared data query with the dashboard and widget to read and with whether the
    /// caller is signed in, which decides whether the external-access checks run.
    /// </summary>
    public class GetFsDashboardDatabaseResultQuery : GetDatabaseDataResultQuery
    {
        public int DashboardID { get; set; }
        public int WidgetID { get; set; }
        public bool IsUserSignedIn { get; set; }
    }
}
