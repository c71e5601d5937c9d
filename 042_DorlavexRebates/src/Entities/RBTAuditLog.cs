/*
 * Entity holding one audit record: the user who created it, when, and a string of rebate data.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTAuditLog
    {
        public int AuditLogID { get; set; }

        public DateTime? CreatedAt { get; set; }

        public int CreatedByUserID { get; set; }

        public string RebateData { get; set; }
    }
}
