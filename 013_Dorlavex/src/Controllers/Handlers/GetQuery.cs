/*
 * Chooses the query XML to open for a user on a database. The injected default-view handler is
 * asked first for the user's saved favourite ID. With none, the user database builds its default
 * query from the two metadata objects. Otherwise that favourite is loaded through the supplied
 * favourite context and its XML is parsed.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Controllers.Handlers
{
    public class GetQueryQuery : IQuery<QueryXml>
    {
        internal int DatabaseID { get; set; }
        internal Database.Metadata.DatabaseMetadata DatabaseMetadata { get; set; }
        internal IFavouriteContext FavouriteContext { get; set; }
        internal Models.Master.UserDatabase UserDatabase { get; set; }
        internal Models.Master.UserDatabaseMetadata UserDatabaseMetadata { get; set; }
        internal int UserID { get; set; }
    }

    internal class GetQuery : IQueryHandler<GetQueryQuery, QueryXml>
    {
        public IQueryHandler<GetFavouriteIDForDefaultViewFromSettingQuery, string> GetFavouriteIDForDefaultViewFromSettingHandler { get; }
        public GetQuery(IQueryHandler<GetFavouriteIDForDefaultViewFromSettingQuery, string> getFavouriteIDForDefaultViewFromSettingHandler)
        {
            GetFavouriteIDForDefaultViewFromSettingHandler = getFavouriteIDForDefaultViewFromSettingHandler;
        }

        /// <summary>
        /// Every field of the query object is used, so all of them must be set before Handle is
        /// called.
        /// </summary>
        public QueryXml Handle(GetQueryQuery query)
        {
            var favouriteIDFromSettingValue = GetFavouriteIDForDefaultViewFromSettingHandler.Handle(new GetFavouriteIDForDefaultViewFromSettingQuery { UserID = query.UserID, DatabaseID = query.DatabaseID });

            // A null or empty setting means the user saved no default view for this database.
            if (string.IsNullOrEmpty(favouriteIDFromSettingValue))
                return query.UserDatabase.GetDefaultQuery(query.DatabaseMetadata, query.UserDatabaseMetadata);

            return GetXmlFromFavouriteXml(favouriteIDFromSettingValue, query.FavouriteContext);
        }

        private static QueryXml GetXmlFromFavouriteXml(string favouriteIDFromSettingValue, IFavouriteContext favouriteContext)
        {
            // int.Parse throws FormatException on a non-numeric value such as "abc"; a value of
            // "42" loads favourite 42.
            int favouriteID = int.Parse(favouriteIDFromSettingValue);
            return QueryXml.FromXml(favouriteContext.GetByID(favouriteID, true).Xml);
        }
    }
}
