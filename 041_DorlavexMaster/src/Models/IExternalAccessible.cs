/*
 * Exposes one read-only external ID string.
 */
namespace Dorlavex.Master.Models
{
    public interface IExternalAccessible
    {
        string ExternalID { get; }
    }
}
