/*
 * Entity for a mapped reference keyed by a Guid, with a type string, the mapped int ID and name,
 * and an optional database id. Master headers, master details, bracket headers, restrict rows and
 * setups refer to it. The collections here are the inverse sides of those references, each started
 * empty so it can be added to without a null check.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTMapping
    {
        public RBTMapping()
        {
            RBTBracketHeaders = new HashSet<RBTBracketHeader>();
            RBTMasterDetails = new HashSet<RBTMasterDetail>();
            RBTMasterHeaders = new HashSet<RBTMasterHeader>();
            RBTMasterRestrictExcludes = new HashSet<RBTMasterRestrictExclude>();
            RBTMasterRestrictIncludes = new HashSet<RBTMasterRestrictInclude>();
            // The six setup collections are inverse sides of separate setup relations. The
            // numbered names do not say which setup property each one pairs with, so check the
            // model configuration before renaming or removing one.
            RBTSetups = new HashSet<RBTSetup>();
            RBTSetups1 = new HashSet<RBTSetup>();
            RBTSetups2 = new HashSet<RBTSetup>();
            RBTSetups3 = new HashSet<RBTSetup>();
            RBTSetups4 = new HashSet<RBTSetup>();
            RBTSetups5 = new HashSet<RBTSetup>();
        }

        /// <summary>
        /// This Guid is the value stored in BracketBasisID, CalculationBasedOnID, BasedOnID and
        /// RestrictBasedOnID.
        /// </summary>
        public Guid ID { get; set; }

        public string Type { get; set; }

        public int MappedToID { get; set; }

        public string MappedToName { get; set; }

        public int? DatabaseId { get; set; }

        public virtual ICollection<RBTBracketHeader> RBTBracketHeaders { get; set; }

        public virtual ICollection<RBTMasterDetail> RBTMasterDetails { get; set; }

        public virtual ICollection<RBTMasterHeader> RBTMasterHeaders { get; set; }

        public virtual ICollection<RBTMasterRestrictExclude> RBTMasterRestrictExcludes { get; set; }

        public virtual ICollection<RBTMasterRestrictInclude> RBTMasterRestrictIncludes { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups1 { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups2 { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups3 { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups4 { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups5 { get; set; }
    }
}
