/*
 * Parses a widget's stored query XML, runs it through one QueryUpdater and writes the result back.
 * The text and ModifiedOn are replaced only when the updater flags a change; otherwise the widget
 * is left untouched.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Master.QueryUpdating
{
    public class QueryWidgetQueryUpdater
    {
        public QueryWidgetQueryUpdater(MasterContext master, DatabaseMetadata databaseMetadata, int databaseID)
        {
            QueryUpdater = new QueryUpdater(master, databaseMetadata, databaseID);
        }


        private QueryUpdater QueryUpdater { get; }

        public void Update(Widget widget)
        {
            if (widget.QueryXml == null)
                return;

            var query = QueryXml.FromXml(widget.QueryXml);

            QueryUpdater.UpdateQuery(query, widget.ModifiedOn);

            if (QueryUpdater.QueryUpdatedTimestampShouldBeUpdated)
            {
                widget.QueryXml = query.ToString();
                // The new stamp is later than the last build, so a later run skips the build-date
                // trigger for this widget.
                widget.ModifiedOn = System.DateTime.UtcNow;
            }
        }
    }
}
