/*
 * DENY is 0 and GRANT is 1, so a default PermissionType is DENY.
 */
namespace Dorlavex.Master.Helpers.Installation
{
    public enum PermissionType
	{
		DENY,
		GRANT
	}
}
