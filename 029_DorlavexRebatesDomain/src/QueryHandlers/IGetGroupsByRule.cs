/*
 * Returns the groups of one rule, named by a GetGroupsByRuleQuery, as a sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    public interface IGetGroupsByRule : IAsyncQueryHandler<GetGroupsByRuleQuery, IEnumerable<Group>>
    {
    }
}
