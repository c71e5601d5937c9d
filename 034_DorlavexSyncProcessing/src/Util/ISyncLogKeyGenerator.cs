using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.Util
{
    /// <summary>
    /// Key under which the logs of one source sync are stored.
    /// </summary>
    public interface ISyncLogKeyGenerator
    {
        string GenerateKey(EFSourceLog sourceLog);
    }
}
