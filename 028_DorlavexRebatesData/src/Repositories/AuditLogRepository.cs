/*
 * Inserts and fetches audit log rows, with each call wrapped in its own unit-of-work session.
 */
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.Services;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class AuditLogRepository : IAuditLogRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;

        public AuditLogRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<int> InsertAsync(AuditLog auditLog)
        {
            // The auditLog object is the parameter source, so its CreatedAt, CreatedByUserID and
            // RebateData properties must match the placeholders. SCOPE_IDENTITY in the same batch
            // returns the new row's key.
            return await _unitOfWork.InvokeInSessionAsync(() =>
             _unitOfWork.ExecuteScalarAsync<int>(
                    @"INSERT INTO RBTAuditLog 
                            (CreatedAt, CreatedByUserID, RebateData) 
                        VALUES 
                            (@CreatedAt, @CreatedByUserID, @RebateData)
                    SELECT SCOPE_IDENTITY();", auditLog
                )
            );
        }

        public async Task<AuditLog> GetByIdAsync(int auditId)
        {
            // ID is aliased from AuditLogID so it fills the entity's ID, and the result is null
            // when no row has that key.
            return await _unitOfWork.InvokeInSessionAsync(() =>
            _unitOfWork.QueryFirstOrDefaultAsync<AuditLog>(
                @"SELECT *, [AuditLogID] AS [ID] FROM [RBTAuditLog] WHERE [AuditLogID] = @auditId", new { auditId }
                )
            );
        }
    }
}
