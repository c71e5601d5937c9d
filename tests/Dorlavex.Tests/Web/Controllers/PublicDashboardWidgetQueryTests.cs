/*
 * Checks that a caller who is not signed in can run a widget's query through a publicly shared
 * dashboard only when the widget is on that dashboard. Handler builds the handler with the
 * widget's dashboard ID as its only variable. The query always names dashboard 3 and widget 5. A
 * replaced QueryHandler throws QueryRan, so a passing request ends there and a refused one throws
 * the not-authorised message.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.QueryExecution;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Xunit;
using Dashboard = Dorlavex.Master.Models.Dashboard;
using Widget = Dorlavex.Master.Models.Widget;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// A caller who is not signed in runs a widget's query through a publicly shared dashboard
    /// (GetFsDashboardDatabaseResultQueryHandler) only for a widget on that dashboard.
    /// </summary>
    public class PublicDashboardWidgetQueryTests
    {
        /// <summary>
        /// Thrown by the replaced query runner to show that the handler got past its checks.
        /// </summary>
        private sealed class QueryRan : Exception { }

        /// <summary>
        /// Returns the backing field of an auto-implemented property on the given type, so get-only
        /// properties can be set on objects made without constructors.
        /// </summary>
        private static FieldInfo Field(Type type, string property) =>
            type.GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Example: with 4, the repository says widget 5 sits on dashboard 4 while the query names
        /// 3, so the request is refused. With 3 the two match.
        /// </summary>
        private static GetFsDashboardDatabaseResultQueryHandler Handler(int widgetsDashboardID)
        {
            // Any widget resolves to the given dashboard, owned by user 1.
            var repository = AutoFake.Of<IDashboardRepository>()
                .On("GetByWidgetId", args => new Dashboard { ID = widgetsDashboardID })
                .On("GetOwner", args => new Dorlavex.Master.Models.User { ID = 1 });
            var masterContext = (MasterContext)FormatterServices.GetUninitializedObject(typeof(MasterContext));
            Field(typeof(MasterContext), "LazyDashboardRepository").SetValue(masterContext, new Lazy<IDashboardRepository>(() => repository.As<IDashboardRepository>()));
            // The current user is ID 0, matching a caller who is not signed in.
            Field(typeof(MasterContext), "_user").SetValue(masterContext, new Dorlavex.Master.Models.User { ID = 0 });
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            Field(typeof(Dorlavex.AppContext), "LazyMaster").SetValue(appContext, new Lazy<MasterContext>(() => masterContext));

            // The dashboard named in the query is returned with an external ID, so it counts as
            // publicly shared.
            var dashboards = AutoFake.Of<IDashboardContext>().On("GetByID", args => new Dashboard { ID = (int)args[0], ExternalID = "Ab12Cd" });
            // Any widget ID resolves to that widget, and its query always matches the saved
            // widget, so only the dashboard check can refuse.
            var widgets = AutoFake.Of<IWidgetContext>()
                .On("GetByID", args => new Widget { ID = (int)args[0] })
                .On("IsWidgetQueryMatchPersistedWidget", args => true);
            var handler = new GetFsDashboardDatabaseResultQueryHandler(appContext, null, dashboards.As<IDashboardContext>(), widgets.As<IWidgetContext>());
            // Matches the type of the QueryHandler property; it throws instead of running
            // anything.
            Func<Dorlavex.AppContext, DorlavexMaster, QueryXml, Widget, TableRequest, AbstractQueryHandler> run = (a, m, q, w, t) => throw new QueryRan();
            // Replaces the handler's query runner through its backing field after construction.
            Field(typeof(GetFsDashboardDatabaseResultQueryHandler), "QueryHandler").SetValue(handler, run);
            return handler;
        }

        /// <summary>
        /// Dashboard 3, widget 5, with IsUserSignedIn false.
        /// </summary>
        private static GetFsDashboardDatabaseResultQuery Query() =>
            new GetFsDashboardDatabaseResultQuery { Query = new QueryXml(), DashboardID = 3, WidgetID = 5, IsUserSignedIn = false };

        [Fact]
        public void A_widget_of_another_dashboard_is_refused()
        {
            // Assert.Throws needs exactly Exception, not a subtype, so QueryRan or any other
            // subtype fails this test.
            var thrown = Assert.Throws<Exception>(() => Handler(widgetsDashboardID: 4).Handle(Query()));

            // The refusal text is the widget's not-authorised message from the language resources.
            Assert.Equal(Language.YouAreNotAuthorisedToViewThisWidget, thrown.Message);
        }

        [Fact]
        public void A_widget_of_the_shared_dashboard_runs()
        {
            // Reaching QueryRan shows that the ownership and sharing checks all passed.
            Assert.Throws<QueryRan>(() => Handler(widgetsDashboardID: 3).Handle(Query()));
        }
    }
}
