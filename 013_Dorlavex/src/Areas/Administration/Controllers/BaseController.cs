namespace Dorlavex.Areas.Administration.Controllers
{
    using Dorlavex.Controllers;
    using System;
    using System.Web.Mvc;
    using MultiLingual.LanguageResources;
    using Dorlavex.Models.Master;

    /// <summary>
    /// These checks must be called explicitly by each action. A failure throws a plain Exception
    /// carrying the localised not-authorised message; no result is returned.
    /// </summary>
    public class BaseController : Base2Controller
    {
        /// <summary>
        /// Authorise to access the user administration area
        /// </summary>
        [NonAction]
        public void Authorise()
        {
            // Either the IsDorlavex flag or the IsAdministrator flag is enough to pass.
            if (master.User.IsDorlavex)
            {
                return;
            }

            if (master.User.IsAdministrator)
            {
                return;
            }

            throw new Exception(Language.YouAreNotAuthorised);
        }

        /// <summary>
        /// Authorise to access the specified administration area
        /// </summary>
        /// <param name="administrationArea">Administration area name</param>
        [NonAction]
        public void Authorise(string administrationArea)
        {
            // This relies only on CanAdminister, with no separate IsDorlavex or IsAdministrator
            // shortcut here.
            if (!master.User.CanAdminister(administrationArea))
            {
                throw new Exception(Language.YouAreNotAuthorised);
            }
        }

        /// <summary>
        /// Ensure the current user is the super user
        /// </summary>
        [NonAction]
        public void AuthoriseIsSuper()
        {
            // Administrators without IsDorlavex are rejected.
            if (!master.User.IsDorlavex)
            {
                throw new Exception(Language.YouAreNotAuthorised);
            }
        }
    }
}
