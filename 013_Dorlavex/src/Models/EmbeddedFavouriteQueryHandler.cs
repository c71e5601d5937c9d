/*
 * Handles embedded favourites, taking the database from the favourite, bypassing the cache and
 * never logging. It supplies no run-as name, so the query runs as the querying user. A null
 * favourite yields a null database ID, which the base constructor rejects.
 */
using Dorlavex.Cache;
using Dorlavex.Controllers;
using Dorlavex.Master.Models;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;

namespace Dorlavex.Models
{
    public class EmbeddedFavouriteQueryHandler : AbstractQueryHandler
    {
        #region Public Constructors

        public EmbeddedFavouriteQueryHandler(
            QueryController controller,
            QueryXml queryXml,
            Favourite favourite,
            TableRequest tableRequest = null)
            : base(controller, queryXml, favourite?.DatabaseID, tableRequest)
        { }

        #endregion Public Constructors

        #region Protected Properties

        protected override CachePolicy CachePolicy => CachePolicy.Bypass;

        protected override string IncomingRunAsUsername => null;

        protected override bool ShouldLogDatabaseActivity => false;

        protected override bool ShouldLogQuery => false;

        #endregion Protected Properties
    }
}
