/*
 * Exposes settable DatabaseProperties for a type that carries database details.
 */
namespace Dorlavex.Sync.Client
{
    public interface IHasDatabaseDetails
    {
        DatabaseProperties DatabaseProperties { get; set; }
    }
}
