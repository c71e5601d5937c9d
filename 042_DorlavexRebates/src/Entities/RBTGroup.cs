/*
 * Entity grouping master headers under a description within one setup, paired with
 * RBTMasterHeader.RBTGroups as a many-to-many link.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTGroup
    {
        public RBTGroup()
        {
            RBTMasterHeaders = new HashSet<RBTMasterHeader>();
        }
        public int ID { get; set; }
        public string Description { get; set; }
        public int SetupID { get; set; }
        public virtual RBTSetup RBTSetup { get; set; }
        public virtual ICollection<RBTMasterHeader> RBTMasterHeaders { get; set; }
    }
}
