/*
 * Looks up entity tables by dimension ID in a supplied dimension sequence, converting the match to
 * an EntityTable through its implicit operator.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    internal class EntityTableRepository
    {
        public EntityTableRepository(IEnumerable<Dimension> allDimensions)
        {
            AllDimensions = allDimensions;
        }

        /// <summary>
        /// The sequence is enumerated again on each read.
        /// </summary>
        public int Count => AllDimensions.Count();

        private IEnumerable<Dimension> AllDimensions { get; }

        public EntityTable GetByDimensionID(int id)
        {
            return AllDimensions.FirstOrDefault(d => d.ID == id);
        }
    }
}
