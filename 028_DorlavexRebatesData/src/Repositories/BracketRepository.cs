/*
 * Maintains a rule's bracket rows, which are attached to the rule's detail row rather than
 * directly to its header. Every method runs in a unit-of-work session. Because sessions nest,
 * replacing brackets wraps the delete and the create in one outer transaction, so a failed insert
 * also undoes the delete. Reads return each bracket with its header ID as RuleId, so results for
 * several rules can be grouped by caller.
 */
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class BracketRepository : IBracketRepository
    {
        /// <summary>
        /// When Dapper is given a sequence, it runs this statement once per element. masterDetailId
        /// comes from the anonymous object built in CreateBracketsForRuleAsync, and the other names
        /// match the Bracket properties.
        /// </summary>
        private const string INSERT_STATEMENT =
            @"INSERT INTO RBTBracketDetail 
        (
            MasterDetailID,
            BracketFromAmount,
            BracketToAmount,
            BracketPercentage,
            BracketFixedAmount,
            PercentageGrowthFrom,
            PercentageGrowthTo
        )
        VALUES 
        (
            @masterDetailId,
            @AmountFrom,
            @AmountTo,
            @Percentage,
            @FixedAmount,
            @PercentageGrowthFrom,
            @PercentageGrowthTo
        )
        SELECT SCOPE_IDENTITY();";

        private readonly ISqlUnitOfWork _unitOfWork;

        public BracketRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task DeleteByRuleIdAsync(int ruleId)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // Brackets hang off a single detail row of the header, so that row's ID is looked
                // up first.
                var masterDetailId = await _unitOfWork.ExecuteScalarAsync<int>(
                    @"SELECT TOP 1 ID FROM RBTMasterDetail WHERE MasterHeaderID = @ruleId", new { ruleId }
                );

                await _unitOfWork.ExecuteAsync(
                    @"DELETE FROM RBTBracketDetail WHERE MasterDetailID = @masterDetailId", new { masterDetailId }
                );
            });
        }

        public async Task<IEnumerable<Bracket>> GetByRuleIdAsync(int ruleId)
        {
            return await GetByRuleIdsAsync(new List<int> { ruleId });
        }

        public async Task<IEnumerable<Bracket>> GetByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            // Dapper expands IN @ruleIds into one parameter per ID, and an empty list returns no
            // rows.
            return await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.QueryAsync<Bracket>(
                    @"SELECT 
                        bd.ID,
                        bd.BracketFromAmount    as 'AmountFrom',
                        bd.BracketToAmount      as 'AmountTo',
                        bd.BracketPercentage    as 'Percentage',
                        bd.BracketFixedAmount   as 'FixedAmount',
                        bd.PercentageGrowthFrom,
                        bd.PercentageGrowthTo,
                        md.MasterHeaderID       as 'RuleId'
                    FROM RBTBracketDetail bd
                    INNER JOIN RBTMasterDetail md ON md.ID = bd.MasterDetailID 
                    WHERE md.MasterHeaderID in @ruleIds", new { ruleIds }
                )
            );
        }

        public async Task UpdateBracketsForRuleAsync(int ruleId, IEnumerable<Bracket> brackets)
        {
            // Inside this outer session the inner sessions only set save points, so nothing
            // commits until both steps succeed.
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                await DeleteByRuleIdAsync(ruleId);
                await CreateBracketsForRuleAsync(ruleId, brackets);
            });
        }

        public async Task CreateBracketsForRuleAsync(int ruleId, IEnumerable<Bracket> brackets)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // The detail row is looked up here again so that create also works on its own,
                // outside a replace.
                var masterDetailId = await _unitOfWork.ExecuteScalarAsync<int>(
                    @"SELECT TOP 1 ID FROM RBTMasterDetail WHERE MasterHeaderID = @ruleId", new { ruleId }
                );

                // An empty brackets sequence runs no insert at all.
                await _unitOfWork.ExecuteAsync(INSERT_STATEMENT,
                    brackets.Select(bracket => new
                    {
                        masterDetailId,
                        bracket.AmountFrom,
                        bracket.AmountTo,
                        bracket.Percentage,
                        bracket.FixedAmount,
                        bracket.PercentageGrowthFrom,
                        bracket.PercentageGrowthTo
                    })
                );
            });
        }
    }
}
