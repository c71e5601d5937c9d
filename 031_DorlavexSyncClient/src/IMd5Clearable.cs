/*
 * Exposes ClearMD5s, the same method IDataSource declares.
 */
namespace Dorlavex.Sync.Client
{
    public interface IMd5Clearable
    {
        void ClearMD5s();
    }
}
