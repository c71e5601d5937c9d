/*
 * Routes a widget to the matching query updater: type "Nested" goes to the nested updater, and
 * every other type goes to the single-query updater. For a single query, a new updater is built
 * for each widget, using the metadata cached under the widget's database name.
 */
using System;
using Dorlavex.Master.Caches;
using Dorlavex.Master;

namespace Dorlavex.Models.Master.QueryUpdating
{
    public class WidgetQueryUpdater
    {
        public WidgetQueryUpdater(MasterContext master, IDatabaseMetadataCache databaseMetadataCache)
        {
            Master = master;
            DatabaseMetadataCache = databaseMetadataCache;
        }

        private IDatabaseMetadataCache DatabaseMetadataCache { get; }

        private MasterContext Master { get; }

        public void Update(Widget widget)
        {
            if (widget.Type == "Nested")
            {
                UpdateNestedQueryWidget(widget);
            }
            else
            {
                UpdateQueryWidget(widget);
            }
        }

        private void UpdateNestedQueryWidget(Widget widget)
        {
            var nestedWidgetQueryUpdater = new NestedWidgetQueryUpdater(Master, DatabaseMetadataCache);
            nestedWidgetQueryUpdater.Update(widget);
        }

        private void UpdateQueryWidget(Widget widget)
        {
            // Widgets without query text or without a database ID are skipped, because the updater
            // below needs both the metadata and the ID.
            if (String.IsNullOrWhiteSpace(widget.QueryXml) || !widget.DatabaseID.HasValue)
                return;

            var queryWidgetQueryUpdater = new QueryWidgetQueryUpdater(
                Master,
                DatabaseMetadataCache.GetOrGenerateValue(widget.Database.Name),
                widget.DatabaseID.Value);

            queryWidgetQueryUpdater.Update(widget);
        }
    }
}
