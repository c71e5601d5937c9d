namespace Dorlavex.Master.Abstractions.Connector
{
    /// <summary>
    /// Where a running connector's output goes as it is written, e.g. to the clients watching the run.
    /// </summary>
    public interface IConnectorRunInfoStation
    {
        void BroadcastNewOutput(int runID, string output);
    }
}
