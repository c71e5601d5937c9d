/*
 * Brings a favourite's stored query up to date for one database. When the updater reports a
 * change, it stamps the favourite with the current UTC time and rewrites its XML from the updated
 * query.
 */
namespace Dorlavex.Models.Master.QueryUpdating
{
    using Dorlavex.Database.Metadata;
    using Dorlavex.Master;
    using Dorlavex.QueryModels;
    using System;

    public class FavouriteQueryUpdater
    {
        public FavouriteQueryUpdater(MasterContext master, DatabaseMetadata databaseMetadata, int databaseID)
        {
            QueryUpdater = new QueryUpdater(master, databaseMetadata, databaseID);
        }

        private QueryUpdater QueryUpdater { get; }

        public void Update(Favourite favourite)
        {
            var queryXml = favourite.QueryXml;

            // The same queryXml instance is passed in and later serialised, so whatever the
            // updater changes on it is what gets written back to Xml.
            QueryUpdater.UpdateQuery(queryXml, favourite.ModifiedOn);

            // An unchanged query leaves both ModifiedOn and Xml untouched.
            if (QueryUpdater.QueryUpdatedTimestampShouldBeUpdated)
            {
                favourite.ModifiedOn = DateTime.UtcNow;
                favourite.Xml = queryXml.ToString();
            }
        }
    }
}
