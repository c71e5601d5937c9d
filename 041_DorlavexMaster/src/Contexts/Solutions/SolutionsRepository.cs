/*
 * Answers whether any solution is linked to a sync source by looking for a row in the
 * solution-source link set whose SourceID equals the source's ID value.
 */
using System.Data.Entity;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Entities;
using System.Linq;

namespace Dorlavex.Master.Contexts.Solutions
{
    internal class SolutionsRepository : ISolutionsRepository
    {
        public SolutionsRepository(IDbSet<EFSolutionSource> solutionSourcesDbSet)
        {
            SolutionSourcesDbSet = solutionSourcesDbSet;
        }

        private IDbSet<EFSolutionSource> SolutionSourcesDbSet { get; }

        public bool HasLinkedSolutions(SyncSourceId sourceID)
        {
            // Returns false when no link row matches, including when the set is empty.
            return SolutionSourcesDbSet.Any(ss => ss.SourceID == sourceID.Value);
        }
    }
}
