/*
 * Answers a multi-rule group query by returning the lookup the group repository builds from the
 * rule ids; unlike the exclusion and inclusion handlers, it does no grouping here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetGroupsByRules : IGetGroupsByRules,
        IAsyncQueryHandler<GetGroupsByRulesQuery, ILookup<int, Group>>
    {
        private IGroupRepository GroupRepository { get; }

        public GetGroupsByRules(IGroupRepository groupRepository)
        {
            GroupRepository = groupRepository;
        }

        public async Task<ILookup<int, Group>> HandleAsync(GetGroupsByRulesQuery query)
        {
            return await GroupRepository.GetByRuleIdsAsync(query.RuleIds);
        }
    }

    public class GetGroupsByRulesQuery : IQuery<ILookup<int, Group>>
    {
        public GetGroupsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        /// <summary>
        /// Kept as the caller's sequence, so changes made to it before handling are seen.
        /// </summary>
        public IEnumerable<int> RuleIds { get; }
    }
}
