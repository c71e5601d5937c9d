/*
 * Carries the rule ids into DeleteRules, which returns a success flag together with the collected
 * error lists.
 */
using Dorlavex.Rebates.Domain.Entities;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public class DeleteRulesCommand
{
    public DeleteRulesCommand(IEnumerable<int> ruleIds)
    {
        RuleIds = ruleIds;
    }

    public IEnumerable<int> RuleIds { get; }
}

public sealed record DeleteRulesResult(bool Success, IList<IList<Error>> Errors);
