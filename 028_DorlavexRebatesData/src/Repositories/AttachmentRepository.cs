/*
 * Reads and deletes the attachment rows that belong to one rule header. Each SQL command runs
 * inside a unit-of-work session, so it joins any transaction the caller already holds. Both
 * methods filter on the Attachment type, so rows of other attachment types on the same header are
 * never returned or deleted.
 */
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class AttachmentRepository : IAttachmentRepository
    {
        private readonly ISqlUnitOfWork _unitOfWork;

        public AttachmentRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task DeleteByRuleIdAsync(int ruleId)
        {
            // A header with no attachments just affects zero rows; it does not throw.
            await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.ExecuteAsync(
                    @"DELETE FROM RBTMasterAttachment WHERE MasterHeaderID = @ruleId AND AttachmentType = @attachmentType",
                    new { ruleId, attachmentType = (int)AttachmentType.Attachment }
                )
            );
        }

        public async Task<IEnumerable<Attachment>> GetByRuleIdAsync(int ruleId)
        {
            // Columns are aliased to the Attachment property names so that Dapper can map them,
            // and RebateID comes from the joined header, so it always equals ruleId.
            return await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.QueryAsync<Attachment>(
                    @"SELECT 
                        a.ID,
                        a.DateAdded         as 'CreatedOn',
                        a.AddedBy           as 'CreatedBy',
                        a.Note              as 'Description',
                        a.Attachment        as 'Data',
                        a.AttachmentName    as 'FileName',
                        a.Name,
                        mh.ID               as 'RebateID'
                    FROM RBTMasterAttachment a
                    INNER JOIN RBTMasterHeader mh ON mh.ID = a.MasterHeaderID
                    WHERE mh.ID = @ruleId
                    AND a.AttachmentType = @attachmentType",
                    new { ruleId, attachmentType = (int)AttachmentType.Attachment }
                )
            );
        }
    }
}
