/*
 * Base for inbound data sources that stage rows into the session's temp table. StageInTempTable
 * ensures the temp table exists, runs the subclass's staging inside a StageDataInTempTableStep,
 * and only then records on the session that staging happened.
 */
using Dorlavex.Sync.DataLoad.Item;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.InboundData
{
    public abstract class AbstractInboundData
    {
        protected DataLoadSession DataLoadSession { get; }

        protected AbstractInboundData(
            DataLoadSession dataLoadSession)
        {
            DataLoadSession = dataLoadSession;
        }

        public void StageInTempTable(ISyncSqlConnectionCache sqlConnectionCache, ShortCircuitEvaluator shortCircuitEvaluator)
        {
            // Read before the try so both catch blocks can tag failures with the item's id and
            // name.
            var (itemId, itemName) = DataLoadSession.GetItemDetails();
            try
            {
                DataLoadSession.CreateTempTableIfNeeded(sqlConnectionCache.WrappedSqlConnection);

                new StageDataInTempTableStep(() => ImplementationSpecificStaging(sqlConnectionCache, shortCircuitEvaluator)).Execute();
                
                DataLoadSession.TrackDataStagedInTempTable();
            }
            catch (DataLoadException ex)
            {
                ex.Enrich(itemId, itemName);
                throw;
            }
            catch (System.Exception ex)
            {
                // Other failures inside the try are wrapped so they reach callers as an enriched
                // DataLoadException.
                throw new DataLoadException(ex).Enrich(itemId, itemName);
            }
        }

        protected abstract void ImplementationSpecificStaging(
            ISyncSqlConnectionCache sqlConnectionCache, ShortCircuitEvaluator shortCircuitEvaluator);
    }
}
