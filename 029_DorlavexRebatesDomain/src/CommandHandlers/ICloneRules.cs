using System.Collections.Generic;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    /// <summary>
    /// Copies rules with their related rows.
    /// </summary>
    public interface ICloneRules : IAsyncCommandHandler<CloneRulesCommand, IEnumerable<Rule>>
    {
    }
}
