/*
 * Provides a base controller for connector endpoints that holds connector permissions and an
 * authorisation requestor. It offers three guard methods that derived controllers call at the top
 * of their actions. Each guard throws NotAuthorisedException when its check fails, so the action
 * stops before doing any work. Two guards check connector permissions (administer and run), and
 * one checks for a super user.
 */
using System.Web.Http;
using Dorlavex.Branding;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Controllers.API.Connectors
{
    public class ConnectorApiController : JsonApiController
    {
        public ConnectorApiController(IConnectorPermissions connectorPermissions, IAuthorisationRequestor authorisationRequestor)
        {
            ConnectorPermissions = connectorPermissions;
            AuthorisationRequestor = authorisationRequestor;
        }

        protected IConnectorPermissions ConnectorPermissions { get; }
        protected IAuthorisationRequestor AuthorisationRequestor { get; }

        /// <summary>
        /// NonAction keeps Web API from routing requests to these guards as endpoints.
        /// </summary>
        [NonAction]
        protected void AuthoriseAdminPermission()
        {
            if (!ConnectorPermissions.CanAdminister)
            {
                throw new NotAuthorisedException();
            }
        }

        [NonAction]
        protected void AuthoriseRunPermission()
        {
            if (!ConnectorPermissions.CanRun)
            {
                throw new NotAuthorisedException();
            }
        }

        [NonAction]
        protected void AuthoriseDorlavexUser()
        {
            // This guard asks the requestor whether the caller is a super user, not the connector
            // permissions.
            if(!AuthorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException();
            }
        }
    }
}
