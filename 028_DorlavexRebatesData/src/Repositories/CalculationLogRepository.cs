/*
 * Deletes a rule header's calculation log rows inside a unit-of-work session, so the delete
 * commits or rolls back together with any enclosing session.
 */
using Dorlavex.Rebates.Domain.Services;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class CalculationLogRepository : ICalculationLogRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;

        public CalculationLogRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task DeleteByRuleIdAsync(int ruleId)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // Rows of other headers are untouched, and having no matching rows is not an
                // error.
                await _unitOfWork.ExecuteAsync(@"
                        DELETE FROM RBTCalculationLog
                        WHERE MasterHeaderID = @ruleId
                    ",
                    new { ruleId });
            });
        }
    }
}
