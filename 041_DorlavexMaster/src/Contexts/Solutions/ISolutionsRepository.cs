/*
 * Answers whether a source, given by its typed SyncSourceId, has linked solutions.
 */
using Dorlavex.ETL.SyncSources;

namespace Dorlavex.Master.Contexts.Solutions
{
    public interface ISolutionsRepository
    {
        bool HasLinkedSolutions(SyncSourceId sourceID);
    }
}
