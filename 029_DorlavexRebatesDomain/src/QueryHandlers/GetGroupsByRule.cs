/*
 * Returns the groups linked to one rule by passing the query's RuleId to the group repository; the
 * handler adds no filtering or ordering of its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetGroupsByRule : IGetGroupsByRule,
        IAsyncQueryHandler<GetGroupsByRuleQuery, IEnumerable<Group>>
    {
        private IGroupRepository GroupRepository { get; }

        public GetGroupsByRule(IGroupRepository groupRepository)
        {
            GroupRepository = groupRepository;
        }

        public async Task<IEnumerable<Group>> HandleAsync(GetGroupsByRuleQuery query)
        {
            return await GroupRepository.GetByRuleIdAsync(query.RuleId);
        }
    }

    /// <summary>
    /// Query carrying only the rule id.
    /// </summary>
    public class GetGroupsByRuleQuery : IQuery<IEnumerable<Group>>
    {
        public GetGroupsByRuleQuery(int ruleId)
        {
            RuleId = ruleId;
        }

        public int RuleId { get; }
    }
}
