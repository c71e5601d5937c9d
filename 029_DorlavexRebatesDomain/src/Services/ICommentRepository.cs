/*
 * Comments are read, inserted, updated or deleted singly by comment id. They can also be read or
 * deleted in bulk by rule id, with a batched read over several rule ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores the comments on rules.
    /// </summary>
    public interface ICommentRepository
    {
        Task DeleteByIdAsync(int commentId);
        Task DeleteByRuleIdAsync(int ruleId);
        Task<Comment> GetByIdAsync(int commentId);
        Task<IEnumerable<Comment>> GetByRuleIdAsync(int ruleId);
        Task<IEnumerable<Comment>> GetByRuleIdsAsync(IEnumerable<int> ruleIds);
        /// <summary>
        /// Returns a Comment, unlike UpdateAsync, which returns nothing.
        /// </summary>
        Task<Comment> InsertAsync(Comment comment);
        Task UpdateAsync(Comment comment);
    }
}
