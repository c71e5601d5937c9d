using Dorlavex.Master.Entities;
using Shared.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorlavex.Master.Contexts.DashboardHelper
{
    /// <summary>
    /// Copies every line and widget of one dashboard onto another, leaving keys and parent links to
    /// be set by the new owners.
    /// </summary>
    internal class DashboardCloner : IDashboardCloner
    {
        // use ReadOnlyCollection so we don't have to re-usable collection in future
        private static readonly ICollection<string> LINE_PROPERTIES_EXCLUDED
            = new ReadOnlyCollection<string>(new List<string> { nameof(Line.ID), nameof(Line.DashboardID), nameof(Line.Dashboard), nameof(Line.Widgets) });

        // use ReadOnlyCollection so we don't have to re-usable collection in future
        private static readonly ICollection<string> WIDGET_PROPERTIES_EXCLUDED
            = new ReadOnlyCollection<string>(new List<string> { nameof(Widget.ID), nameof(Widget.LineID), nameof(Widget.Line), nameof(Widget.Database) });

        public void CloneTo(Dashboard originalDashboard, Dashboard clonedDashboard)
        {
            // clone Dashboard.Lines

            foreach (var originalLine in originalDashboard.Lines.ToList())
            {
                // Each clone is a new entity, so ID and DashboardID are excluded and filled when
                // it is added to the cloned dashboard.
                var clonedLine = new Line();

                // copy line poperties.
                // should be identical between two entities
                clonedLine.CopyProperties(originalLine, null, LINE_PROPERTIES_EXCLUDED, null);

                clonedDashboard.Lines.Add(clonedLine);

                // clone Line.Widgets

                foreach (var originalWidget in originalLine.Widgets.ToList())
                {
                    var clonedWidget = new Widget();

                    // copy widget poperties.
                    // should be identical between two entities
                    clonedWidget.CopyProperties(originalWidget, null, WIDGET_PROPERTIES_EXCLUDED, null);

                    clonedLine.Widgets.Add(clonedWidget);
                }
            }
        }
    }
}
