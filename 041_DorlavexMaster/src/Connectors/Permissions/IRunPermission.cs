namespace Dorlavex.Master.Connectors.Permissions
{
    /// <summary>
    /// Whether the current user may run connectors.
    /// </summary>
    public interface IRunPermission : IConnectorPermission
    {
    }
}
