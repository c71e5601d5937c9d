/*
 * One stored audit entry; RebateData holds the AuditRule JSON written by CreateAuditLog.
 */
using System;

namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditLog
{
    public DateTime CreatedAt { get; set; }
    public int CreatedByUserID { get; set; }
    public int ID { get; set; }
    public string RebateData { get; set; }
}
