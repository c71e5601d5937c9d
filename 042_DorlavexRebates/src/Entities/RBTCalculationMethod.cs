/*
 * Lookup entity naming a calculation method, with the bracket headers that use it through
 * CalculationMethodID.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTCalculationMethod
    {
        public RBTCalculationMethod()
        {
            RBTBracketHeaders = new HashSet<RBTBracketHeader>();
        }
        public byte ID { get; set; }
        public string Name { get; set; }
        public virtual ICollection<RBTBracketHeader> RBTBracketHeaders { get; set; }
    }
}
