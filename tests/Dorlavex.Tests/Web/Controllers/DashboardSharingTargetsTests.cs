using System;
using System.Linq;
using System.Reflection;
using Dorlavex.Controllers.API;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Repositories;
using Dorlavex.SharedModels;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// The sharing targets of a dashboard: the admin-panel scope (isAdminPanel) is given only to
    /// those who may open the dashboards admin panel (DashboardContext.AuthoriseAdministrativeRead).
    /// </summary>
    public class DashboardSharingTargetsTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void The_admin_panel_scope_needs_the_dashboards_administration_right(bool isDashboardsAdministrator)
        {
            // A user with no other right: no ManageDashboards, no sharing. The refusal is an
            // UnauthorizedAccessException: Mono's remoting proxy cannot carry the unserialisable
            // NotAuthorisedException out of a Fake.
            var requestor = new Fake<IAuthorisationRequestor>().On("IsSuperUser", _ => false).On("IsAuthorised", _ => false).Object;
            var dashboards = new Fake<IDashboardContext>().On("AuthoriseAdministrativeRead", _ =>
            {
                if (!isDashboardsAdministrator) throw new UnauthorizedAccessException();
                return null;
            }).Object;
            var controller = new DashboardsController(null, null, null, requestor, null, dashboards);
            Set(controller, "UserContext", new Fake<IUserContext>().On("IsAuthorisedToShare", _ => false).Object);
            Set(controller, "DatabaseContext", new Fake<IDatabaseContext>().Object);
            Set(controller, "DashboardRepository", new Fake<IDashboardRepository>().Object);

            if (isDashboardsAdministrator)
                Assert.Empty(controller.GetSharingTargets(5, isAdminPanel: true).Users.ToList());
            else
                Assert.Throws<UnauthorizedAccessException>(() => controller.GetSharingTargets(5, isAdminPanel: true));
        }

        private static void Set(DashboardsController controller, string property, object value) =>
            typeof(DashboardsController).GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, value);
    }
}
