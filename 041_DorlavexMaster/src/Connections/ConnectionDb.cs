/*
 * Names the four databases a connection can target, with Master first at value 0.
 */
namespace Dorlavex.Master.Connections
{
    public enum ConnectionDb
    {
        Master,
        Sync,
        Rebates,
        CRM,
    }
}
