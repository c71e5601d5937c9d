using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Replaces the brackets of one rule.
    /// </summary>
    public interface ISetBracketsOnRule : IAsyncCommandHandler<SetBracketsOnRuleCommand, SetBracketsOnRuleResult>
    {
    }
}
