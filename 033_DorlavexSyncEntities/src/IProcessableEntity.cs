/*
 * Minimal shape for processed entities: fixed ID and name, writable status.
 */
namespace Dorlavex.Sync.Entities
{
    public interface IProcessableEntity
    {
        int ID { get; }
        string Name { get; }
        string Status { get; set; }
    }
}
