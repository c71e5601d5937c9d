/*
 * Fetches the comments stored under a single rule id. The query object carries only that id, and
 * the handler passes it straight to the comment repository and returns the result without sorting
 * or filtering.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GetCommentsByRule : IGetCommentsByRule
    {
        public GetCommentsByRule(ICommentRepository commentRepository)
        {
            CommentRepository = commentRepository;
        }

        private ICommentRepository CommentRepository { get; }

        public async Task<IEnumerable<Comment>> HandleAsync(GetCommentsByRuleQuery query)
        {
            return await CommentRepository.GetByRuleIdAsync(query.RuleId);
        }
    }

    /// <summary>
    /// Immutable query whose rule id is fixed at construction.
    /// </summary>
    public class GetCommentsByRuleQuery : IQuery<IEnumerable<Comment>>
    {
        public GetCommentsByRuleQuery(int ruleId)
        {
            RuleId = ruleId;
        }

        public int RuleId { get; }
    }
}
