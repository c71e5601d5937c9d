/*
 * Loads rules for several projects in one repository call and groups them into a lookup by each
 * rule's ProjectId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetRulesByProjects : IGetRulesByProjects, IAsyncQueryHandler<GetRulesByProjectsQuery, ILookup<int, Rule>>
    {
        private IRuleRepository RuleRepository { get; }

        public GetRulesByProjects(IRuleRepository ruleRepository)
        {
            RuleRepository = ruleRepository;
        }

        public async Task<ILookup<int, Rule>> HandleAsync(GetRulesByProjectsQuery query)
        {
            var rules = await RuleRepository.GetByProjectIdsAsync(query.ProjectIds);
            // For projects 3 and 8 with rules only under 3, lookup[3] holds those rules and
            // lookup[8] is an empty sequence.
            return rules.ToLookup(b => b.ProjectId);
        }
    }

    public class GetRulesByProjectsQuery : IQuery<ILookup<int, Rule>>
    {
        public GetRulesByProjectsQuery(IEnumerable<int> projectIds)
        {
            ProjectIds = projectIds;
        }

        public IEnumerable<int> ProjectIds { get; }
    }
}
