/*
 * Reads rebate projects from RBTSetup, renaming Payable and Receivable to PayableEnabled and
 * ReceivableEnabled so rows fill Project. GetAllAsync uses the shared SELECT_CLAUSE, while
 * GetByIdAsync repeats the same column list with an ID filter.
 */
using Dorlavex.Rebates.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class ProjectRepository : IProjectRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;
        /// <summary>
        /// Already ends with FROM RBTSetup, so any filter has to be appended after it.
        /// </summary>
        private const string SELECT_CLAUSE = @"SELECT 
            ID, 
            Name,
            Payable AS PayableEnabled,
            Receivable AS ReceivableEnabled,
            ModifiedOn,
            ModifiedBy,
            DatabaseId
        FROM RBTSetup";

        public ProjectRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<IEnumerable<Project>> GetAllAsync()
        {
            return await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.QueryAsync<Project>(SELECT_CLAUSE));
        }

        public async Task<Project> GetByIdAsync(int projectId)
        {
            // Its column list mirrors SELECT_CLAUSE, so a column added to one must be added to the
            // other for both reads to fill the same Project fields.
            return await _unitOfWork.InvokeInSessionAsync(async () => await _unitOfWork.QueryFirstOrDefaultAsync<Project>(
                $@"SELECT 
            ID, 
            Name,
            Payable AS PayableEnabled,
            Receivable AS ReceivableEnabled,
            ModifiedOn,
            ModifiedBy,
            DatabaseId
        FROM RBTSetup WHERE ID = @projectId",
                new { projectId }));
        }
    }
}
