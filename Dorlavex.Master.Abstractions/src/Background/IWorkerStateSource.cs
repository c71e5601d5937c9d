namespace Dorlavex.Master.Abstractions.Background
{
    /// <summary>
    /// Whether this worker is told to stop taking background work (jobs, queue messages) for now.
    /// </summary>
    public interface IWorkerStateSource
    {
        bool IsPaused();
    }
}
