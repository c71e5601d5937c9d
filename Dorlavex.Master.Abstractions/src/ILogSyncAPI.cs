using Dorlavex.Master.Abstractions.DTO;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Records a finished, failed or cancelled sync run in the central sync log.
    /// </summary>
    public interface ILogSyncAPI
    {
        void Create(LogSync model);
    }
}
