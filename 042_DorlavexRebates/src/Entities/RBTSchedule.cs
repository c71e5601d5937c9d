/*
 * Entity for a calculation schedule: frequency, calculation date, selection, timezone,
 * post-calculation action and how the transaction range is set, with the setups using it and its
 * database build rows.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTSchedule
    {
        public RBTSchedule()
        {
            RBTSetups = new HashSet<RBTSetup>();
            RBTScheduleDatabaseBuilds = new HashSet<RBTScheduleDatabaseBuild>();
        }

        public int ID { get; set; }

        public int Frequency { get; set; }

        public int CalculationDate { get; set; }

        public int Selection { get; set; }

        public string Timezone { get; set; }

        public int PostCalculationAction { get; set; }

        public int TransactionRange { get; set; }

        /// <summary>
        /// Each end of the transaction range has a nullable fixed date and a nullable offset with
        /// its type, so either form can be stored for the start and the end.
        /// </summary>
        public DateTime? TransactionEndFixed { get; set; }

        public int? TransactionEndOffset { get; set; }

        public int? TransactionEndOffsetType { get; set; }

        public DateTime? TransactionStartFixed { get; set; }

        public int? TransactionStartOffset { get; set; }

        public int? TransactionStartOffsetType { get; set; }

        public virtual ICollection<RBTSetup> RBTSetups { get; set; }

        public virtual ICollection<RBTScheduleDatabaseBuild> RBTScheduleDatabaseBuilds { get; set; }
    }
}
