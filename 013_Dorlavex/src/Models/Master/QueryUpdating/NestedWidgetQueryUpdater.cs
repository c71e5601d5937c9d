/*
 * Updates the up to three queries nested inside a widget's XML. Each query may target a different
 * database, so each gets its own updater built from that database's metadata. If any of them
 * reports a change, the widget's timestamp is set to UTC now and its XML is rewritten once from
 * the parsed object. All three queries are compared against the widget's original ModifiedOn.
 */
namespace Dorlavex.Models.Master.QueryUpdating
{
    using Dorlavex.Master;
    using Dorlavex.Master.Caches;
    using Dorlavex.Master.Models;
    using System;

    public class NestedWidgetQueryUpdater
    {
        public NestedWidgetQueryUpdater(MasterContext master, IDatabaseMetadataCache databaseMetadataCache)
        {
            Master = master;
            DatabaseMetadataCache = databaseMetadataCache;
        }

        private IDatabaseMetadataCache DatabaseMetadataCache { get; }

        private MasterContext Master { get; }

        public void Update(Dorlavex.Models.Master.Widget nestedWidget)
        {
            bool widgetUpdated = false;

            var widgetXml = WidgetXml.FromXml(nestedWidget.Xml);
            // Captured before any update, so every nested query is judged against the same
            // original timestamp, even after the widget's timestamp changes.
            var widgetModifiedOn = nestedWidget.ModifiedOn;

            // Combine all method calls in an | to ensure that all three nested widgets are updated,
            // rather than bailing after the first one returns "true".
            if (   widgetUpdated
                | UpdateNestedQuery(widgetXml.Query1, widgetModifiedOn)
                | UpdateNestedQuery(widgetXml.Query2, widgetModifiedOn)
                | UpdateNestedQuery(widgetXml.Query3, widgetModifiedOn))
            {
                nestedWidget.ModifiedOn = DateTime.UtcNow;
                nestedWidget.Xml = widgetXml.ToString(false);
            }
        }

        /// <summary>
        /// Resolves the database name from the ID in the repository, then fetches or generates that
        /// database's metadata from the cache by name. The updater it returns is bound to that one
        /// database.
        /// </summary>
        private QueryUpdater GetQueryUpdater(WidgetXml.NestedQuery nestedQuery)
        {
            int databaseID = nestedQuery.DatabaseID;

            string databaseName = Master.DatabaseRepository.GetByID(databaseID).Name;
            var databaseMetadata = DatabaseMetadataCache.GetOrGenerateValue(databaseName);

            return new QueryUpdater(Master, databaseMetadata, databaseID);
        }

        /// <summary>
        /// Returns true only when the updater asks for the widget's timestamp to change. The nested
        /// query itself is updated in place inside widgetXml, which the caller serialises.
        /// </summary>
        private bool UpdateNestedQuery(WidgetXml.NestedQuery nestedQuery, DateTime widgetModifiedOn)
        {
            // An empty slot holds no query, so it counts as no change and never triggers a
            // rewrite.
            if (nestedQuery == null)
            {
                return false;
            }

            var updater = GetQueryUpdater(nestedQuery);

            updater.UpdateQuery(nestedQuery.Query, widgetModifiedOn);

            return updater.QueryUpdatedTimestampShouldBeUpdated;
        }
    }
}
