/*
 * Audit entries are written and read back by id through this interface. It has no update, delete
 * or list method, so stored entries can only be fetched one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores rule audit entries.
    /// </summary>
    public interface IAuditLogRepository
    {
        Task<AuditLog> GetByIdAsync(int auditId);
        Task<int> InsertAsync(AuditLog auditLog);
    }
}
