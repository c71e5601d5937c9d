/*
 * A single permission check returning whether it is enabled.
 */
namespace Dorlavex.Master.Connectors.Permissions
{
    public interface IConnectorPermission
    {
        bool IsEnabled();
    }
}
