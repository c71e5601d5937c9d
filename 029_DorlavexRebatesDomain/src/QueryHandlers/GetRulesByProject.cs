/*
 * Returns all rules of one project by passing the query's ProjectId to the rule repository and
 * handing its sequence back as it is.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetRulesByProject : IGetRulesByProject, IAsyncQueryHandler<GetRulesByProjectQuery, IEnumerable<Rule>>
    {
        private IRuleRepository RuleRepository { get; }

        public GetRulesByProject(IRuleRepository ruleRepository)
        {
            RuleRepository = ruleRepository;
        }

        public async Task<IEnumerable<Rule>> HandleAsync(GetRulesByProjectQuery query)
        {
            return await RuleRepository.GetByProjectIdAsync(query.ProjectId);
        }
    }
    
    /// <summary>
    /// Query holding the project id; the repository chooses the rules to fetch from this id alone.
    /// </summary>
    public class GetRulesByProjectQuery : IQuery<IEnumerable<Rule>>
    {
        public GetRulesByProjectQuery(int projectId)
        {
            ProjectId = projectId;
        }

        public int ProjectId { get; }
    }
}
