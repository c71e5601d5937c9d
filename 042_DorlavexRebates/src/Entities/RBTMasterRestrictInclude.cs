/*
 * Entity tying a master header to a mapping and link field on its include side;
 * GetRuleCalculationMappings collects RestrictBasedOn from these rows.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTMasterRestrictInclude
    {
        public int ID { get; set; }

        public int MasterHeaderID { get; set; }

        public Guid RestrictBasedOnID { get; set; }

        public string RestrictLinkField { get; set; }

        public virtual RBTMapping RestrictBasedOn { get; set; }

        public virtual RBTMasterHeader RBTMasterHeader { get; set; }
    }
}
