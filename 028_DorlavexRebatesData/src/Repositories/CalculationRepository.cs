/*
 * Manages the links between calculations and rule headers. The hard delete removes all of a
 * header's links. The two soft deletes first find the header's highest unposted calculation ID,
 * then stamp a UTC deletion time and user either on the link row or on the calculation itself,
 * touching only unposted rows. The ID lookup and the update run in separate sessions unless the
 * caller holds an outer one.
 */
using Dorlavex.Rebates.Domain.Services;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class CalculationRepository : ICalculationRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;

        public CalculationRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task DeleteAssociationsToRuleAsync(int ruleId)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                await _unitOfWork.ExecuteAsync(@"
                        DELETE FROM RBTCalculationMasterHeader
                        WHERE MasterHeaderID = @ruleId
                    ",
                    new { ruleId });
            });
        }

        public async Task SoftDeleteLatestUnpostedCalculationRuleResultForRuleIdAsync(int ruleId, string username)
        {
            // If the header has no unposted links, calculationId is null, so the equality test is
            // never true and no row changes.
            var calculationId = await GetLatestUnpostedCalculationIdByRuleIdAsync(ruleId);
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                await _unitOfWork.ExecuteAsync(@"
                        UPDATE RBTCalculationMasterHeader
                        SET DeletedDate = GETUTCDATE()
                           ,DeletedBy = @username
                        WHERE MasterHeaderID = @ruleId
                        AND CalculationID = @calculationId
                        AND IsPosted = 0 
                    ",
                    new { ruleId, calculationId, username });
            });
        }

        public async Task SoftDeleteLatestUnpostedCalculationForRuleIdAsync(int ruleId, string username)
        {
            // A null calculationId likewise updates nothing here.
            var calculationId = await GetLatestUnpostedCalculationIdByRuleIdAsync(ruleId);
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                await _unitOfWork.ExecuteAsync(@"
                        UPDATE RBTCalculation
                        SET DeletedDate = GETUTCDATE()
                           ,DeletedBy = @username
                        WHERE ID = @calculationId
                        AND IsPosted = 0 
                    ",
                    new { calculationId, username });
            });
        }

        /// <summary>
        /// MAX over no rows still returns one row holding NULL, so QuerySingleAsync yields null
        /// instead of throwing. For example, unposted links to calculations 4 and 7 give 7.
        /// </summary>
        public async Task<int?> GetLatestUnpostedCalculationIdByRuleIdAsync(int ruleId)
        {
            return await _unitOfWork.InvokeInSessionAsync(() =>
            _unitOfWork.QuerySingleAsync<int?>(
                @"SELECT MAX(CalculationID) as CalculationID
                         FROM RBTCalculationMasterHeader
                         WHERE MasterHeaderId = @ruleId
                         AND IsPosted = 0", new { ruleId }
             ));
        }

        public async Task<bool> GetCalculationRuleResultsExistForCalculationIdAsync(int calculationId)
        {
            // Soft-deleted links, those with DeletedDate set, are not counted, and the CASE always
            // yields exactly one row.
            return await _unitOfWork.InvokeInSessionAsync(() =>
            _unitOfWork.QuerySingleAsync<bool>(
                @"SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS Result 
                         FROM RBTCalculationMasterHeader
                         WHERE CalculationID = @calculationId
                         AND DeletedDate IS NULL", new { calculationId }
             ));
        }
    }
}
