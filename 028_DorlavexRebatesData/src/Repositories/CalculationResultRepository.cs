/*
 * Reports whether transactions exist for a bracket or for rules, and deletes a rule's
 * transactions. Posted and unposted transactions sit in separate tables, each with a per-project
 * detail table whose name ends in the project ID. The deletes first look up the rule's project
 * from its header, then remove the detail rows before the parent rows they join to.
 */
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class CalculationResultRepository: ICalculationResultRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;

        public CalculationResultRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<bool> GetTransactionsExistForBracketAsync(int bracketId)
        {
            // EXISTS stops at the first match in either table without counting, and the CASE
            // returns exactly one row, 1 or 0.
            return await _unitOfWork.InvokeInSessionAsync(() =>
            _unitOfWork.QuerySingleAsync<bool>(
                @"SELECT CASE
                        WHEN EXISTS (SELECT 1 FROM RBTUnpostedTransactions WHERE BracketDetailID = @bracketId) 
                            OR EXISTS (SELECT 1 FROM RBTPostedTransactions WHERE BracketDetailID = @bracketId) 
                        THEN 1
                        ELSE 0
                    END", new { bracketId }
            ));
        }

        public async Task<IDictionary<int, bool>> GetPostedTransactionsExistByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            // Only IDs that have posted rows come back, each once because of DISTINCT.
            var result = await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<int>(
                @"SELECT DISTINCT MasterID AS RuleId
                        FROM RBTPostedTransactions
                        WHERE MasterID IN @ruleIds", new { ruleIds }
            ));

            // Every requested ID gets an entry. For example, ruleIds 3, 5 and 9 with posted rows
            // only for 5 give {3: false, 5: true, 9: false}. A duplicate in ruleIds makes
            // ToDictionary throw.
            return ruleIds.ToDictionary(id => id, id => result.Contains(id));
        }

        public async Task<IDictionary<int, bool>> GetUnpostedTransactionsExistByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            var result = await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<int>(
                @"SELECT DISTINCT MasterID AS RuleId
                        FROM RBTUnpostedTransactions
                        WHERE MasterID IN @ruleIds", new { ruleIds }
            ));

            // This is the same mapping as the posted version, but over unposted rows.
            return ruleIds.ToDictionary(id => id, id => result.Contains(id));
        }

        public async Task DeleteUnpostedTransactionsByRuleIdAsync(int ruleId)
        {
            // The project ID is read in its own session before the delete session opens.
            var projectId = await GetProjectIdByRuleIdAsync(ruleId);
            await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.ExecuteAsync(
                     $@"IF (EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'RBTUnpostedTransactionDetail_{projectId}'))
BEGIN
   DELETE upt FROM RBTUnpostedTransactionDetail_{projectId} upt
   INNER JOIN RBTUnpostedTransactions ut ON upt.UnpostedID = ut.UnpostedID
   WHERE ut.MasterID = @ruleId
END
   
DELETE ut FROM RBTUnpostedTransactions ut
WHERE ut.MasterID = @ruleId", new { ruleId }
            ));
        }

        public async Task DeletePostedTransactionsByRuleIdAsync(int ruleId)
        {
            var projectId = await GetProjectIdByRuleIdAsync(ruleId);
            await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.ExecuteAsync(
                     $@"IF (EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'RBTPostedTransactionDetail_{projectId}'))
BEGIN
    DELETE ptd FROM RBTPostedTransactionDetail_{projectId} ptd
    INNER JOIN RBTPostedTransactions pt ON ptd.PostedID = pt.PostedID
    WHERE pt.MasterID = @ruleId
END
  
DELETE pt FROM RBTPostedTransactions pt
WHERE pt.MasterID = @ruleId", new { ruleId }
            ));
        }

        private async Task<int> GetProjectIdByRuleIdAsync(int ruleId)
        {
            // QuerySingleAsync throws when no header has this ID, so both deletes fail before
            // removing anything.
            return await _unitOfWork.InvokeInSessionAsync(() =>
            _unitOfWork.QuerySingleAsync<int>(
                @"SELECT DISTINCT 
                            SetupID as ProjectId
                         FROM RBTMasterHeader
                         WHERE ID = @ruleId", new { ruleId }
             ));
        }
    }
}
