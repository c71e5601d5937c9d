/*
 * Entity for a rebate rule: code, type, active flag, calculation basis mapping, transaction
 * months, payment frequency and audit stamps, together with its details, attachments,
 * restrictions, groups, calculation results and log entries. Rules form a tree through Parent and
 * Children. GetBracketHeaders collects the bracket headers attached to the rule's details.
 * GetRuleCalculationMappings gathers every mapping the rule and all its ancestors point to: basis,
 * bracket basis, and exclude and include restrictions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Rebates.Entities
{

    public class RBTMasterHeader
    {
        public RBTMasterHeader()
        {
            RBTMasterAttachments = new HashSet<RBTMasterAttachment>();
            RBTMasterDetails = new HashSet<RBTMasterDetail>();
            Children = new HashSet<RBTMasterHeader>();
            RBTMasterRestrictExcludes = new HashSet<RBTMasterRestrictExclude>();
            RBTMasterRestrictIncludes = new HashSet<RBTMasterRestrictInclude>();
            RBTCalculationMasterHeaders = new HashSet<RBTCalculationMasterHeader>();
            RBTGroups = new HashSet<RBTGroup>();
            RBTCalculationLogs = new HashSet<RBTCalculationLog>();
        }

        public int ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int Type { get; set; }
        public Guid CalculationBasedOnID { get; set; }
        public string BasedOnLinkField { get; set; }
        public DateTime? DateLastPosted { get; set; }
        public bool Active { get; set; }
        public DateTime? TransactionStartMonth { get; set; }
        public DateTime? TransactionEndMonth { get; set; }
        public int? AlternateBracketMasterHeaderID { get; set; }
        public DateTime? Created { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? LastModified { get; set; }
        public string LastModifiedBy { get; set; }
        public byte? PaymentFrequency { get; set; }
        public int SetupID { get; set; }
        public bool? IsNew { get; set; }
        public virtual RBTMapping CalculationBasedOn { get; set; }
        public virtual ICollection<RBTMasterAttachment> RBTMasterAttachments { get; set; }
        public virtual ICollection<RBTMasterDetail> RBTMasterDetails { get; set; }
        public virtual ICollection<RBTMasterHeader> Children { get; set; }
        public virtual RBTMasterHeader Parent { get; set; }
        public virtual ICollection<RBTMasterRestrictExclude> RBTMasterRestrictExcludes { get; set; }
        public virtual ICollection<RBTMasterRestrictInclude> RBTMasterRestrictIncludes { get; set; }
        public virtual RBTSetup RBTSetup { get; set; }
        public virtual ICollection<RBTCalculationMasterHeader> RBTCalculationMasterHeaders { get; set; }
        public virtual ICollection<RBTGroup> RBTGroups { get; set; }
        public virtual ICollection<RBTCalculationLog> RBTCalculationLogs { get; set; }
        /// <summary>
        /// Internal, so only code in this assembly sets or reads this table.
        /// </summary>
        internal DataTable TransactionDetailsTemplate { get; set; }

        /// <summary>
        /// SingleOrDefault returns null when there are no details and throws when there are two or
        /// more, so any caller of this property assumes one detail at most.
        /// </summary>
        internal RBTMasterDetail RBTMasterDetail { get { return RBTMasterDetails.SingleOrDefault(); } }

        public IList<RBTBracketHeader> GetBracketHeaders()
        {
            // Details without a bracket header are skipped, and ToList returns a new list, so
            // changing the list does not change the rule.
            return RBTMasterDetails.Where(md => md.RBTBracketHeader != null)
                .Select(md => md.RBTBracketHeader)
                .ToList();
        }

        public IEnumerable<RBTMapping> GetRuleCalculationMappings()
        {
            // The basis mapping and the single detail's bracket basis come first. The ?. steps
            // turn a missing detail or bracket header into a null, which the final filter drops. A
            // rule with two or more details throws here through RBTMasterDetail.
            var mappings = new List<RBTMapping>
            {
                CalculationBasedOn,
                RBTMasterDetail?.RBTBracketHeader?.BracketBasis,
            };
            // Restrict rows whose RestrictBasedOn is not loaded add nulls, which the final filter
            // also drops.
            mappings.AddRange(RBTMasterRestrictExcludes.Select(e => e.RestrictBasedOn));
            mappings.AddRange(RBTMasterRestrictIncludes.Select(i => i.RestrictBasedOn));            
            // Recursion up the Parent chain appends each ancestor's mappings after the rule's own,
            // without removing duplicates. A child and parent sharing one basis mapping yield it
            // twice.
            if (this.Parent != null)
                mappings.AddRange(this.Parent.GetRuleCalculationMappings());

            // remove any null mappings
            return mappings.Where(m => m != null);
        }
    }
}
