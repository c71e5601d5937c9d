/*
 * Returns a hash of the implementer's items as a string.
 */
namespace Dorlavex.Sync.Client
{
    public interface IMd5Hashable
    {
        string GetItemsMD5Hash();
    }
}
