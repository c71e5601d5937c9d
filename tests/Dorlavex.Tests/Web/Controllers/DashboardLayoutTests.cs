using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Controllers;
using Dorlavex.Models.Master;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// Resizing and reordering posted for a dashboard the user may edit change only that dashboard's
    /// widgets: DashboardController.UpdateWidgetSizes and UpdateLineAndWidgetOrder.
    /// </summary>
    public class DashboardLayoutTests
    {
        /// <summary>
        /// Only Find is overridden: it casts the first key to int and hands it to the lambda, which
        /// returns null for unknown IDs.
        /// </summary>
        private sealed class Set<T> : DbSet<T> where T : class
        {
            private readonly Func<int, T> _find;
            public Set(Func<int, T> find) { _find = find; }
            public override T Find(params object[] keyValues) => _find((int)keyValues[0]);
        }

        private sealed class Master : DorlavexMaster
        {
            /// <summary>
            /// Returning 0 keeps saves away from any database.
            /// </summary>
            public override int SaveChanges() => 0;
        }

        private readonly Widget _own = new Widget { ID = 20, LineID = 10, Width = 1, Height = 1 };
        private readonly Widget _other = new Widget { ID = 21, LineID = 11, Width = 1, Height = 1 };

        private DashboardController Controller()
        {
            // The user owns dashboard 3 and has a Full licence and the SaveDashboard setting, the
            // conditions these tests give for an editable dashboard.
            var user = new User { ID = 1, DorlavexLicence = "Full", Profile = new Profile { ProfileSettings = { new ProfileSetting { Name = "SaveDashboard", Value = true } } } };
            var line = new Line { ID = 10, DashboardID = 3 };
            var dashboard = new Dashboard { ID = 3, OwnerID = 1, Lines = { line } };
            var widgets = new[] { _own, _other };
            // The controller must have exactly one constructor, and each of its parameters gets an
            // AutoFake of its type before master is replaced.
            var controller = (DashboardController)Activator.CreateInstance(typeof(DashboardController),
                typeof(DashboardController).GetConstructors().Single().GetParameters().Select(p => new AutoFake(p.ParameterType).Object).ToArray());
            controller.master = new Master { User = user, Dashboards = new Set<Dashboard>(id => id == 3 ? dashboard : null), Lines = new Set<Line>(id => id == 10 ? line : null),
                Widgets = new Set<Widget>(id => widgets.SingleOrDefault(w => w.ID == id)) };
            return controller;
        }

        [Fact]
        public void Sizes_change_only_the_edited_dashboards_widgets()
        {
            Controller().UpdateWidgetSizes(3, new List<DashboardController.Size>
            {
                new DashboardController.Size { WidgetID = 20, Width = 6, Height = 4 },
                new DashboardController.Size { WidgetID = 21, Width = 6, Height = 4 }
            });

            Assert.Equal((6, 4), (_own.Width, _own.Height));
            Assert.Equal((1, 1), (_other.Width, _other.Height));
        }

        [Fact]
        public void A_widget_of_another_dashboard_is_not_moved_onto_the_edited_dashboards_line()
        {
            Controller().UpdateLineAndWidgetOrder(3, new List<int> { 10 },
                new List<DashboardController.LineWithWidgetsOrder> { new DashboardController.LineWithWidgetsOrder { ID = 10, WidgetIDs = new List<int> { 21, 20 } } });

            Assert.Equal(11, _other.LineID);
            Assert.Equal((10, 1), (_own.LineID, _own.Position));
        }
    }
}
