/*
 * Entity for a dated detail of a master header, running from DateFrom to an optional DateTo, with
 * an optional based-on mapping and one bracket header that shares its key.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTMasterDetail
    {
        public int ID { get; set; }
        public int MasterHeaderID { get; set; }
        public Guid? BasedOnID { get; set; }
        public string BasedOnLinkField { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        /// <summary>
        /// RBTMasterHeader.RBTMasterDetail expects at most one detail per header.
        /// </summary>
        public virtual RBTBracketHeader RBTBracketHeader { get; set; }
        public virtual RBTMapping BasedOn { get; set; }
        public virtual RBTMasterHeader RBTMasterHeader { get; set; }
    }
}
