using System;
using System.Linq;
using System.Collections.Generic;
using Dorlavex.QueryModels;
using Shared.Extensions;
using Dorlavex.Master.Entities;
using DatabaseMapping = Dorlavex.QueryModels.Mapping.DatabaseMapping;

namespace Dorlavex.Master.Models.Solutions.Installation
{
    // Dorlavex.Master.Models holds model types of these names; this file works on the entities.
    using Widget = Dorlavex.Master.Entities.Widget;

    /// <summary>
    /// This class transforms the widget such that it points to the saved object in the database, instead of the
    /// object in the solution file.
    /// </summary>
    internal class WidgetMapper
    {
        private Dashboard.Line Line { get; }
        private Func<Mapping, string, EFDatabase> DatabaseLookup { get; }
        private IDictionary<int, int> DefinedPeriodIDsMap { get; }
        private Mapping SolutionMapping { get; }

        public WidgetMapper(Mapping solutionMapping, Func<Mapping, string, EFDatabase> databaseLookup, Dashboard.Line line, IDictionary<int, int> definedPeriodIDsMap)
        {
            DefinedPeriodIDsMap = definedPeriodIDsMap;
            SolutionMapping = solutionMapping;
            DatabaseLookup = databaseLookup;
            Line = line;
        }

        /// <summary>
        /// Builds a new entity from the packaged widget; only query widgets get their database and
        /// query rewritten, other types are copied as they are.
        /// </summary>
        public Widget Map(Dashboard.Widget widgetToInstall)
        {
            var result = new Widget();
            result.CopyProperties(widgetToInstall);
            result.IsMinimised = widgetToInstall.IsMinimised;
            result.ModifiedOn = DateTime.UtcNow;
            // Position is 0 indexed in widget set.
            result.Position = Line.Widgets.IndexOf(widgetToInstall);

            // Chart, Grid and Map widgets are stored under the single Query type, so the next
            // check maps all four.
            if (result.Type == "Chart" || result.Type == "Grid" || result.Type == "Map")
                result.Type = "Query";

            if (result.Type == "Query")
            {
                MapQueryWidget(result, widgetToInstall);
            }

            return result;
        }

        /// <summary>
        /// Throws when a query widget names no database, because the lookup and mapping below both
        /// key on that name.
        /// </summary>
        private void CheckWidgetToInstall(Widget widget, Dashboard.Widget widgetToInstall)
        {
            if (widgetToInstall.Database.IsNullOrWhiteSpace())
            {
                throw new Exception("No database specified for query widget.");
            }

            if (widgetToInstall.FilterOrder == null)
            {
                // The default is written to the new widget, not the packaged one, replacing any
                // value CopyProperties left.
                widget.FilterOrder = "Last";
            }
        }

        private DatabaseMapping GetDatabaseMappingForWidget(Dashboard.Widget widget)
        {
            return SolutionMapping.Databases.GetMatchingMapping(widget.Database);
        }

        private void MapQueryWidget(Widget widget, Dashboard.Widget widgetToInstall)
        {
            // Must run before the lookup, so a missing database name fails with a clear message
            // instead of inside the lookup.
            CheckWidgetToInstall(widget, widgetToInstall);
            widget.Database = DatabaseLookup(SolutionMapping, widgetToInstall.Database);
            UpdateQueryXml(widget, widgetToInstall);
        }

        /// <summary>
        /// Statically defined ids are only unique across all defined periods.
        /// Most query xmls use dynamic defined periods, so we have to do a lookup here.
        /// </summary>
        private void UpdateQueryXml(Widget widget, Dashboard.Widget widgetToInstall)
        {
            // Only defined periods without a user are shared, so only their names are offered to
            // the updater.
            var installedDefinedPeriodNames = widget.Database.DefinedPeriods.Where(dp => !dp.UserID.HasValue).Select(dp => dp.Name);
            var definedPeriodUpdater = new DefinedPeriodUpdater(DefinedPeriodIDsMap, installedDefinedPeriodNames, widget.Database.ReadableName);
            var databaseMapping = GetDatabaseMappingForWidget(widgetToInstall);

            // flow:
            // 1. map queryxml to database locations, i.e. update dimentions and measures
            // 2. map the database defined periods, to the database's defined periods
            var queryXml = widgetToInstall.QueryXml;
            // Mapping must come first; if the mapper returns null, the period updater receives
            // null.
            queryXml = new QueryXmlMapper(databaseMapping).Apply(queryXml);
            queryXml = definedPeriodUpdater.UpdateQueryXml(queryXml);

            widget.QueryXml = queryXml;
        }
    }
}
