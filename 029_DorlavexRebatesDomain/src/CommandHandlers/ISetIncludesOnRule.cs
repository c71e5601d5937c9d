using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Replaces the inclusions of one rule.
    /// </summary>
    public interface ISetIncludesOnRule : IAsyncCommandHandler<SetRestrictionsOnRuleCommand>
    {
    }
}
