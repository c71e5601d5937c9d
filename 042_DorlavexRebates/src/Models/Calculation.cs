/*
 * Holds one rebate calculation as a plain model: the setup and rebate IDs it covers, the
 * transaction date range, its status and message, its scheduling and posting flags, and nullable
 * deletion fields.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Models
{
    public class Calculation
    {
        #region Properties

        public DateTime CalculationDate { get; set; }

        public bool CanBePosted { get; set; }

        public string? DeletedBy { get; set; }

        public DateTime? DeletedDate { get; set; }

        public string? Description { get; set; }

        public int ID { get; set; }

        public bool IsPosted { get; set; }

        public bool IsScheduled { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// RebateIDs has no initialiser, so it is null until assigned.
        /// </summary>
        public List<int> RebateIDs { get; set; }

        public int SetupID { get; set; }

        public CalculationStatus Status { get; set; }

        public DateTime TransactionEndDate { get; set; }

        public DateTime TransactionStartDate { get; set; }

        #endregion
    }
}
