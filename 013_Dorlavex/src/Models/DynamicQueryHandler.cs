/*
 * Handles ad-hoc queries with an optional run-as username, allowing a run as another user only
 * when the signed-in user's profile permits it. It picks the cache policy from the table request
 * and always logs database activity. ForMvcController builds one from a controller's context,
 * master context and URL helper.
 */
using Dorlavex.Cache;
using Dorlavex.Controllers;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;

namespace Dorlavex.Models
{
    public class DynamicQueryHandler : AbstractQueryHandler
    {
        #region Public Constructors

        public DynamicQueryHandler(
            AppContext appContext, 
            DorlavexMaster dorlavexMaster, 
            System.Web.Mvc.UrlHelper urlHelper,
            QueryXml queryXml, 
            int databaseID, 
            TableRequest tableRequest = null, 
            string runAsUsername = null, 
            bool includeRawValues = false)
            : base(appContext, dorlavexMaster, urlHelper, queryXml, databaseID, tableRequest, includeRawValues)
        {
            // A run-as name that differs from the signed-in user's own name, compared trimmed and
            // case-insensitively, requires the RunAs profile flag; "Bob" requested by user "bob"
            // passes without it. A null or empty name skips this check and later falls back to the
            // querying user.
            if (!string.IsNullOrEmpty(runAsUsername))
            {
                var user = dorlavexMaster.User;
                var userProfile = user.GetProfileOrDefault(false, false);

                if (runAsUsername.ToLower().Trim() != user.Username.ToLower().Trim() && !userProfile.RunAs)
                {
                    throw new System.Exception(Language.YouAreNotAuthorisedToRunTheQueryAsThisUser);
                }
            }

            RunAsUsername = runAsUsername;
        }
        #endregion Public Constructors

        #region Protected Properties

        /// <summary>
        /// Delegates to the signed-in user's own logging setting, and the base class additionally
        /// requires a signed-in user.
        /// </summary>
        protected override bool ShouldLogQuery => DorlavexMaster.User.ShouldLogQuery(DorlavexMaster);

        /// <summary>
        /// noCache set to true forces Refresh, while a null table request or noCache false allows
        /// cached results.
        /// </summary>
        protected override CachePolicy CachePolicy
        {
            get
            {
                return TableRequest?.noCache ?? false
                    ? CachePolicy.Refresh
                    : CachePolicy.Allow;
            }
        }

        protected override string IncomingRunAsUsername => RunAsUsername?.Trim();

        protected override bool ShouldLogDatabaseActivity => true;

        #endregion Protected Properties

        #region Private Properties

        private string RunAsUsername { get; }

        #endregion Private Properties

        #region Public Methods

        public static DynamicQueryHandler ForMvcController(
            QueryController controller,
            QueryXml queryXml,
            int databaseID,
            TableRequest tableRequest = null,
            string runAsUsername = null)
        {
            return new DynamicQueryHandler(
                controller.AppContext,
                controller.master, 
                controller.Url, 
                queryXml, 
                databaseID, 
                tableRequest, 
                runAsUsername);
        }

        #endregion Public Methods
    }
}
