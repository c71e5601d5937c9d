/*
 * Maps a row of the Activity table by property name; CRMEntities ties ParentID to
 * EFContact.Activities with cascading delete and gives EFActivity no navigation property of its
 * own.
 */
using System;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Activity] table. ParentID names the account, contact or lead the activity
    /// belongs to, if any.
    /// </summary>
    public class EFActivity
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        public int? StatusID { get; set; }
        public int? CallTypeID { get; set; }
        public int? CampaignID { get; set; }
        /// <summary>
        /// Null for an activity that belongs to no account, contact or lead.
        /// </summary>
        public int? ParentID { get; set; }
        public int OwnerID { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Date is always set, while Start and End may be null.
        /// </summary>
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int Duration { get; set; }
        public string EmailID { get; set; }
        public string EmailFrom { get; set; }
        public string EmailTo { get; set; }
        public string EmailCC { get; set; }
        public bool EmailHTML { get; set; }
        /// <summary>
        /// Soft-delete flag; AccountContext.SetIsDeleted sets it together with ModifiedByID and
        /// ModifiedOn instead of removing the row.
        /// </summary>
        public bool IsDeleted { get; set; }
        public int CreatedByID { get; set; }
        public DateTime CreatedOn { get; set; }
        public int ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
