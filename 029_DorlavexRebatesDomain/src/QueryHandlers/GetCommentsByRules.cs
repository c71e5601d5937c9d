/*
 * Batch form of the single-rule comment query: one repository call fetches the comments for all
 * the given rule ids, and the handler then groups them by RuleId.
 */
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GetCommentsByRules : IGetCommentsByRules
    {
        public GetCommentsByRules(ICommentRepository commentRepository)
        {
            CommentRepository = commentRepository;
        }

        private ICommentRepository CommentRepository { get; }

        public async Task<ILookup<int, Comment>> HandleAsync(GetCommentsByRulesQuery query)
        {
            var ruleComments = await CommentRepository.GetByRuleIdsAsync(query.RuleIds);
            // Indexing the lookup with a rule that has no comments returns an empty sequence
            // rather than throwing. Comments for rules 3, 3 and 7 give lookup[3] two items and
            // lookup[5] none.
            return ruleComments.ToLookup(b => b.RuleId);
        }
    }

    public class GetCommentsByRulesQuery : IQuery<ILookup<int, Comment>>
    {
        public GetCommentsByRulesQuery(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        public IEnumerable<int> RuleIds { get; }
    }
}
