/*
 * Lookup entity naming a bracket period, with the bracket headers that use it through
 * BracketPeriodID.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTBracketPeriod
    {
        public RBTBracketPeriod()
        {
            RBTBracketHeaders = new HashSet<RBTBracketHeader>();
        }

        public byte ID { get; set; }

        public string Name { get; set; }

        public virtual ICollection<RBTBracketHeader> RBTBracketHeaders { get; set; }
    }
}
