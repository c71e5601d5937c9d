/*
 * Grants run permission to a requestor with a non-zero ID who either can administer connectors or
 * has at least one connector returned by GetAllForUser.
 */
using System.Linq;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Connectors.Permissions
{
    public class RunPermission : IRunPermission
	{
		private readonly IAuthorisationRequestor _authorisationRequestor;
		private readonly IAdministerPermission _administerPermission;
		private readonly IConnectorRepository _connectorRepository;

		public RunPermission(IAuthorisationRequestor authorisationRequestor, IAdministerPermission administerPermission,
			IConnectorRepository connectorRepository)
		{
			_authorisationRequestor = authorisationRequestor;
			_administerPermission = administerPermission;
			_connectorRepository = connectorRepository;
		}

		public bool IsEnabled()
		{
			var userId = _authorisationRequestor.ID;

			if (userId == 0)
			{
				return false;
			}

			// This query runs before the administer check, so it happens for administrators too.
			var usersActiveConnectors = _connectorRepository.GetAllForUser(userId);

			return _administerPermission.IsEnabled() || usersActiveConnectors.Any();
		}
	}
}
