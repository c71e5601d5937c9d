/*
 * Exposes administer and run flags, plus conversion to a DTO.
 */
namespace Dorlavex.Master.Connectors.Permissions
{
    public interface IConnectorPermissions
    {
        bool CanAdminister { get; }
        bool CanRun { get; }
        ConnectorPermissionsDto ToDto();
    }
}
