/*
 * Combines the administer and run checks behind one object. Both properties call through on every
 * access without caching. ToDto takes a snapshot of the two answers at that moment, in a DTO whose
 * setters are private.
 */
namespace Dorlavex.Master.Connectors.Permissions
{
    public class ConnectorPermissions : IConnectorPermissions
	{
		private readonly IAdministerPermission _administerPermission;
		private readonly IRunPermission _runPermission;

		public ConnectorPermissions(IAdministerPermission administerPermission, IRunPermission runPermission)
		{
			_administerPermission = administerPermission;
			_runPermission = runPermission;
		}

		public ConnectorPermissionsDto ToDto()
		{
			return new ConnectorPermissionsDto(CanAdminister, CanRun);
		}

		public bool CanAdminister => _administerPermission.IsEnabled();

		public bool CanRun => _runPermission.IsEnabled();
	}

	public class ConnectorPermissionsDto
	{
		public bool CanAdminister { get; private set; }
		public bool CanRun { get; private set; }
		public ConnectorPermissionsDto(bool canAdminister, bool canRun)
		{
			CanAdminister = canAdminister;
			CanRun = canRun;
		}
	}
}
