/*
 * Carries the target rule id and the full bracket set the handler compares against, and may store
 * for, that rule.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public class SetBracketsOnRuleCommand
{
    public SetBracketsOnRuleCommand(int ruleId, IEnumerable<Bracket> brackets)
    {
        RuleId = ruleId;
        Brackets = brackets;
    }

    public IEnumerable<Bracket> Brackets { get; }

    public int RuleId { get; }
}
