using Dorlavex.Sync.DataLoad.InboundData;

namespace Dorlavex.Sync.DataLoad
{
    /// <summary>
    /// Stages inbound data in the temp table of a session, then loads it into the item table.
    /// </summary>
    public interface IDataLoadService
    {
        void StageInTempTable(AbstractInboundData data, ShortCircuitEvaluator shortCircuitEvaluator);

        void LoadFromStaged(DataLoadSession dataLoadSession, ShortCircuitEvaluator shortCircuitEvaluator);
    }
}
