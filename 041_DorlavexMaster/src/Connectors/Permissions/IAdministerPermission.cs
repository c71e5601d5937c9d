namespace Dorlavex.Master.Connectors.Permissions
{
    /// <summary>
    /// Whether the current user may administer connectors.
    /// </summary>
    public interface IAdministerPermission : IConnectorPermission
    {
    }
}
