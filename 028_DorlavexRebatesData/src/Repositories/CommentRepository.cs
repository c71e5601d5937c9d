/*
 * Stores rule comments as rows of RBTMasterAttachment whose AttachmentType is the Comment value,
 * so every statement here filters or writes that type and leaves other attachment rows with the
 * same ID or rule alone. Each method hands its SQL to the shared unit of work inside
 * InvokeInSessionAsync. Reads rename Note to Body and MasterHeaderID to RuleId so rows fill
 * Comment, and the single-rule read goes through the multi-rule query.
 */
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class CommentRepository : ICommentRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;

        public CommentRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Deletes one comment by ID; an attachment of another type with the same ID is not
        /// removed, and an unknown ID affects no rows.
        /// </summary>
        public async Task DeleteByIdAsync(int commentId)
        {
            await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.ExecuteAsync(
                    @"DELETE FROM RBTMasterAttachment WHERE ID = @commentId AND AttachmentType = @attachmentType",
                    new
                    {
                        commentId,
                        attachmentType = (int)AttachmentType.Comment
                    }));
        }
        /// <summary>
        /// Removes every comment attached to the rule while keeping the rule's other attachment
        /// types.
        /// </summary>
        public async Task DeleteByRuleIdAsync(int ruleId)
        {
            await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.ExecuteAsync(
                    @"DELETE FROM RBTMasterAttachment WHERE MasterHeaderID = @ruleId AND AttachmentType = @attachmentType",
                    new
                    {
                        ruleId,
                        attachmentType = (int)AttachmentType.Comment
                    }));
        }

        /// <summary>
        /// Reads one comment by ID; the type filter means a non-comment attachment with this ID is
        /// not returned.
        /// </summary>
        public async Task<Comment> GetByIdAsync(int commentId)
        {
            return await _unitOfWork.InvokeInSessionAsync(async () => await _unitOfWork.QueryFirstOrDefaultAsync<Comment>(
                @"SELECT 
                        ID,
                        DateAdded,
                        AddedBy,
                        Note      as 'Body',
                        MasterHeaderID       as 'RuleId'
                    FROM RBTMasterAttachment
                    WHERE ID = @commentId
                    AND AttachmentType = @attachmentType",
                    new
                    {
                        commentId,
                        attachmentType = (int)AttachmentType.Comment
                    }));
        }

        /// <summary>
        /// Wraps the single ID in a one-element list so it shares the join and filter of
        /// GetByRuleIdsAsync.
        /// </summary>
        public async Task<IEnumerable<Comment>> GetByRuleIdAsync(int ruleId)
        {
            return await GetByRuleIdsAsync(new List<int> { ruleId });
        }
        /// <summary>
        /// The inner join to RBTMasterHeader leaves out comments whose rule row does not exist;
        /// RuleId is read from the joined header ID, which equals the attachment's MasterHeaderID.
        /// </summary>
        public async Task<IEnumerable<Comment>> GetByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            return await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.QueryAsync<Comment>(
                    @"SELECT 
                        a.ID,
                        a.DateAdded,
                        a.AddedBy,
                        a.Note      as 'Body',
                        mh.ID       as 'RuleId'
                    FROM RBTMasterAttachment a
                    INNER JOIN RBTMasterHeader mh ON mh.ID = a.MasterHeaderID
                    WHERE mh.ID in @ruleIds
                    AND a.AttachmentType = @attachmentType",
                    new
                    {
                        ruleIds,
                        attachmentType = (int) AttachmentType.Comment
                    }));
        }

        /// <summary>
        /// Inserts the comment and reads back the new identity with SCOPE_IDENTITY in the same
        /// batch.
        /// </summary>
        public async Task<Comment> InsertAsync(Comment comment)
        {
            return await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                var id = await _unitOfWork.ExecuteScalarAsync<int>(
              @"INSERT INTO RBTMasterAttachment (MasterHeaderID, AttachmentType, DateAdded, AddedBy, Note)
VALUES (@ruleId, @attachmentType, @dateAdded, @addedBy, @body)
SELECT SCOPE_IDENTITY();",
              new
              {
                  comment.RuleId,
                  attachmentType = (int)AttachmentType.Comment,
                  comment.DateAdded,
                  comment.AddedBy,
                  comment.Body
              });
                // The generated ID is written onto the caller's object, and that same instance is
                // returned.
                comment.Id = id;
                return comment;
            });
        }

        /// <summary>
        /// Only the Note column changes; DateAdded, AddedBy and the rule link stay as stored,
        /// whatever the passed comment holds.
        /// </summary>
        public async Task UpdateAsync(Comment comment)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
                await _unitOfWork.ExecuteAsync(
                @"UPDATE [RBTMasterAttachment] 
SET [Note] = @body
WHERE [ID] = @commentId AND [AttachmentType] = @attachmentType",
                new
                {
                    comment.Body,
                    commentId = comment.Id,
                    attachmentType = (int)AttachmentType.Comment
                }));
        }
    }
}
