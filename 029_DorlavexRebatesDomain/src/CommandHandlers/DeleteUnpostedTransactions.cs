/*
 * Removes the unposted calculation output of each requested rule in a bulk process. Unposted
 * transactions are deleted, and the latest unposted calculation rule result is soft-deleted under
 * the current user's name. The latest unposted calculation itself is soft-deleted once no rule
 * results remain for it. Each rule ends in success or a list of errors.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public class DeletedUnpostedTransactionsCommand
{
    public DeletedUnpostedTransactionsCommand(IList<int> ruleIds)
    {
        RuleIds = ruleIds;
    }

    public IList<int> RuleIds { get; }
}

public sealed record DeleteUnpostedTransactionsResult(bool Success, IList<IList<Error>> Errors);

internal class DeleteUnpostedTransactions : IDeleteUnpostedTransactions
{
    private readonly ICalculationResultRepository _calculationResultRepository;
    private readonly ICalculationRepository _calculationRepository;
    private readonly IRuleRepository _ruleRepository;
    private readonly IUser _user;
    private readonly IUnitOfWork _unitOfWork;

    public DeleteUnpostedTransactions(
        ICalculationResultRepository calculationResultRepository,
        ICalculationRepository calculationRepository,
        IRuleRepository ruleRepository,
        IUser user,
        IUnitOfWork unitOfWork)
    {
        _calculationResultRepository = calculationResultRepository;
        _calculationRepository = calculationRepository;
        _ruleRepository = ruleRepository;
        _user = user;
        _unitOfWork = unitOfWork;
    }

    public async Task<DeleteUnpostedTransactionsResult> HandleAsync(DeletedUnpostedTransactionsCommand command)
    {
        // Each item gives a UnitResult with no value, so, unlike rule deletion, the result lambda
        // takes only the success flag and the error lists.
        return await _unitOfWork.InvokeBulkProcess(
            command.RuleIds.ToList(),
            HandleSingleAsync,
            (success, errors) => new DeleteUnpostedTransactionsResult(success, errors.ToList()));
    }

    private async Task<UnitResult<IList<Error>>> HandleSingleAsync(int id)
    {
        var rule = await _ruleRepository.GetByIdAsync(id);
        if (rule is null)
        {
            return new List<Error> { Errors.Rule.DoesNotExist(id) };
        }

        // The latest unposted calculation id is read before the deletions below, which act on that
        // calculation's data for this rule.
        var calculationId = await _calculationRepository.GetLatestUnpostedCalculationIdByRuleIdAsync(rule.Id);

        await _calculationResultRepository.DeleteUnpostedTransactionsByRuleIdAsync(rule.Id);
        // The soft delete records the current user's name.
        await _calculationRepository.SoftDeleteLatestUnpostedCalculationRuleResultForRuleIdAsync(rule.Id, _user.Username);

        // With no unposted calculation there is nothing more to tidy, and the rule still counts as
        // a success.
        if (!calculationId.HasValue)
        {
            return Success();
        }

        // If other rules still have results in the calculation, the calculation is kept; only when
        // none remain, for example when this rule was its last one, is it soft-deleted too.
        var calculationRuleResultsExist = await _calculationRepository.GetCalculationRuleResultsExistForCalculationIdAsync(calculationId.Value);
        if (!calculationRuleResultsExist)
        {
            await _calculationRepository.SoftDeleteLatestUnpostedCalculationForRuleIdAsync(rule.Id, _user.Username);
        }

        return Success();
    }

    /// <summary>
    /// Shared empty success value, so both exit paths return the same result.
    /// </summary>
    private static UnitResult<IList<Error>> Success()
    {
        return UnitResult.Success<IList<Error>>();
    }
}
