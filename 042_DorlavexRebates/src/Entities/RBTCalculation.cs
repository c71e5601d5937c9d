/*
 * Entity for one calculation run of a setup over a range of transaction months. It keeps posting
 * and deletion stamps, status, message, last run date and app version, and holds the transactions,
 * per-rule results and log entries the run produced.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTCalculation
    {
        /// <summary>
        /// The collections start empty, so AddLogEntry and other callers can add to them at once.
        /// </summary>
        public RBTCalculation()
        {
            RBTUnpostedTransactions = new HashSet<RBTUnpostedTransaction>();
            RBTPostedTransactions = new HashSet<RBTPostedTransaction>();
            RBTCalculationMasterHeaders = new HashSet<RBTCalculationMasterHeader>();
            RBTCalculationLogs = new HashSet<RBTCalculationLog>();
        }

        public int ID { get; set; }

        public string Description { get; set; }

        public bool IsPosted { get; set; }

        public DateTime? PostedDate { get; set; }

        public string PostedBy { get; set; }

        public DateTime? LastRunDate { get; set; }

        public DateTime TransactionStartMonth { get; set; }

        public DateTime TransactionEndMonth { get; set; }

        public byte? Status { get; set; }

        public string Message { get; set; }

        public int SetupID { get; set; }

        public bool? IsScheduled { get; set; }

        /// <summary>
        /// Deletion is a stamp, not a row removal. The delete handler sets DeletedDate and
        /// DeletedBy and only touches calculations whose DeletedDate is still null.
        /// </summary>
        public DateTime? DeletedDate { get; set; }

        public string DeletedBy { get; set; }

        public string AppVersion { get; set; }

        public virtual ICollection<RBTUnpostedTransaction> RBTUnpostedTransactions { get; set; }

        public virtual ICollection<RBTPostedTransaction> RBTPostedTransactions { get; set; }

        public virtual RBTSetup RBTSetup { get; set; }

        public virtual ICollection<RBTCalculationMasterHeader> RBTCalculationMasterHeaders { get; set; }

        public virtual ICollection<RBTCalculationLog> RBTCalculationLogs { get; set; }
    }
}
