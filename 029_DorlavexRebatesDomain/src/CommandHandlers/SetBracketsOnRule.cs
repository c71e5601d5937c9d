/*
 * Replaces the brackets attached to a rule inside one unit-of-work session, then returns the
 * brackets as stored. It loads the rule's current brackets and asks the helper whether they may
 * change; any helper errors end the call early. A requested set equal to the current one also ends
 * early, with nothing written. Otherwise the new brackets are written, the rule is stamped with
 * the current user's name and saved, and the brackets are read back.
 */
using System.Linq;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.CoreServices;

using Dorlavex.Rebates.Domain.Helpers;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Immutable;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

internal class SetBracketsOnRule : ISetBracketsOnRule
{
    private readonly IBracketRepository _bracketRepository;
    private readonly IRuleRepository _ruleRepository;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IUser _user;
    private readonly ISetBracketsHelper _setBracketsHelper;

    public SetBracketsOnRule(IUnitOfWork unitOfWork,
        IRuleRepository ruleRepository,
        IBracketRepository bracketRepository,
        IUser user, ISetBracketsHelper setBracketsHelper)
    {
        _unitOfWork = unitOfWork;
        _ruleRepository = ruleRepository;
        _bracketRepository = bracketRepository;
        _user = user;
        _setBracketsHelper = setBracketsHelper;
    }

    public async Task<SetBracketsOnRuleResult> HandleAsync(SetBracketsOnRuleCommand command)
    {
        return await _unitOfWork.InvokeInSessionAsync(async () =>
        {
            var currentBrackets = (await _bracketRepository.GetByRuleIdAsync(command.RuleId)).ToList();
            
            // Each helper error is returned by its Code as a string, paired with an empty bracket
            // list.
            ImmutableList<Error> errors = await _setBracketsHelper.CheckBracketsCanBeChanged(currentBrackets);
            
            if(errors.Any())
                return new SetBracketsOnRuleResult(new List<Bracket>(), errors.Select(e => e.Code.ToString()));
            
            var currentBracketsSet = currentBrackets.ToImmutableHashSet();

            // SetEquals ignores order and duplicates and uses Bracket's own equality, so a
            // reordered copy of the current brackets counts as no change and skips both writes.
            if (currentBracketsSet.SetEquals(command.Brackets))
                return new SetBracketsOnRuleResult(currentBrackets, new List<string>());

            await _bracketRepository.UpdateBracketsForRuleAsync(command.RuleId, command.Brackets);

            var rule = await _ruleRepository.GetByIdAsync(command.RuleId);

            rule.UpdateModifiedFields(_user.Username);

            await _ruleRepository.UpdateAsync(rule);
            
            // Reading the brackets back makes the result show the stored state rather than the
            // command's input.
            var bracketsUpdatedFrom = await _bracketRepository.GetByRuleIdAsync(command.RuleId);
            return new SetBracketsOnRuleResult(bracketsUpdatedFrom, new List<string>());
        });
    }
}
