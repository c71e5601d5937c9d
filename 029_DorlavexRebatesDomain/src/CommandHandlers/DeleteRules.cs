/*
 * Deletes rebate rules in bulk. It adds the direct children of each requested rule to the ids,
 * then runs a per-rule deletion inside the unit of work's bulk process. For each rule it rejects
 * missing rules and rules with posted transactions, builds an audit record, removes the records
 * that depend on the rule, deletes the rule and then writes the audit log. Each rule gives back
 * either its id or a list of errors.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.QueryHandlers;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    internal class DeleteRules : IDeleteRules
    {
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IBracketRepository _bracketRepository;
        private readonly ICalculationLogRepository _calculationLogRepository;
        private readonly ICalculationRepository _calculationRepository;
        private readonly ICalculationResultRepository _calculationResultRepository;
        private readonly ICommentRepository _commentRepository;
        private readonly ICreateAuditLog _createAuditLogCommandHandler;
        private readonly IExclusionRepository _exclusionRepository;
        private readonly IGroupRepository _groupRepository;
        private readonly IInclusionRepository _inclusionRepository;
        private readonly IGenerateRuleAudit _ruleAuditQueryHandler;
        private readonly IRuleRepository _ruleRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteRules(IUnitOfWork unitOfWork, ICreateAuditLog createAuditLogCommandHandler, IGenerateRuleAudit ruleAuditQueryHandler, IAttachmentRepository attachmentRepository, ICalculationRepository calculationRepository, ICalculationResultRepository calculationResultRepository, ICalculationLogRepository calculationLogRepository, ICommentRepository commentRepository, IBracketRepository bracketRepository, IExclusionRepository exclusionRepository, IGroupRepository groupRepository, IInclusionRepository inclusionRepository, IRuleRepository ruleRepository)
        {
            _unitOfWork = unitOfWork;
            _createAuditLogCommandHandler = createAuditLogCommandHandler;
            _ruleAuditQueryHandler = ruleAuditQueryHandler;
            _attachmentRepository = attachmentRepository;
            _calculationRepository = calculationRepository;
            _calculationResultRepository = calculationResultRepository;
            _calculationLogRepository = calculationLogRepository;
            _commentRepository = commentRepository;
            _bracketRepository = bracketRepository;
            _exclusionRepository = exclusionRepository;
            _groupRepository = groupRepository;
            _inclusionRepository = inclusionRepository;
            _ruleRepository = ruleRepository;
        }

        public async Task<DeleteRulesResult> HandleAsync(DeleteRulesCommand command)
        {
            var ruleIdsToDelete = await GetRuleIdsToDelete(command);

            // InvokeBulkProcess runs HandleSingleAsync for each id, and the lambda turns the
            // success flag and the per-rule error lists into the result; its middle argument is
            // not used here.
            var bulkProcessResult = await _unitOfWork.InvokeBulkProcess(ruleIdsToDelete, HandleSingleAsync, (success, _, errors) => new DeleteRulesResult(success, errors.ToList()));

            return bulkProcessResult;
        }

        /// <summary>
        /// Looks up only the direct children of each given rule, with one repository call per id,
        /// so grandchildren are not collected; an empty input gives an empty list.
        /// </summary>
        private async Task<List<int>> GetChildRuleIds(List<int> ruleIds)
        {
            var childRuleIds = new List<int>();

            foreach (var ruleId in ruleIds)
            {
                var ruleChildren = await _ruleRepository.GetByParentRuleIdAsync(ruleId);

                childRuleIds.AddRange(ruleChildren.Select(childRule => childRule.Id));
            }

            return childRuleIds;
        }

        private async Task<List<int>> GetRuleIdsToDelete(DeleteRulesCommand command)
        {
            // Child ids go into the list first and the requested ids are appended after them, so
            // parent 5 with children 8 and 9 gives the list 8, 9, 5.
            var ruleIdsToDelete = new List<int>(await GetChildRuleIds(command.RuleIds.ToList()));

            foreach (var ruleId in command.RuleIds)
            {
                ruleIdsToDelete.AddUnique(ruleId);
            }

            return ruleIdsToDelete;
        }

        private async Task<Result<int, IList<Error>>> HandleSingleAsync(int ruleId)
        {
            var rule = await _ruleRepository.GetByIdAsync(ruleId);

            // A missing rule fails with a single DoesNotExist error; the List<Error> converts
            // implicitly to the failure side of the Result.
            if (rule is null)
            {
                var errors = new List<Error>();

                errors.Add(Entities.Errors.Rule.DoesNotExist(ruleId));

                return errors;
            }

            // Posted transactions block deletion: the existence check is keyed by rule id, and a
            // rule with any posted transaction fails with HasPostedTransactions before anything is
            // removed.
            var transactionsExist = await _calculationResultRepository.GetPostedTransactionsExistByRuleIdsAsync(new List<int> { ruleId });

            if (transactionsExist[ruleId])
            {
                var errors = new List<Error>();

                errors.Add(Entities.Errors.Rule.HasPostedTransactions(ruleId));

                return errors;
            }

            // The audit snapshot is built before any deletion so that it still sees the rule and
            // its related data, but it is written only after the rule is gone.
            var auditRule = await _ruleAuditQueryHandler.HandleAsync(new(rule, true));

            // Dependent records are cleared first and the rule row last, so nothing removed here
            // still refers to the rule when its own row is deleted.
            await _inclusionRepository.DeleteByRuleIdAsync(ruleId);
            await _exclusionRepository.DeleteByRuleIdAsync(ruleId);
            await _bracketRepository.DeleteByRuleIdAsync(ruleId);

            await _groupRepository.RemoveGroupsFromRuleAsync(ruleId);

            await _attachmentRepository.DeleteByRuleIdAsync(ruleId);
            await _commentRepository.DeleteByRuleIdAsync(ruleId);
            await _calculationLogRepository.DeleteByRuleIdAsync(ruleId);
            await _calculationRepository.DeleteAssociationsToRuleAsync(ruleId);
            // Only unposted transactions are deleted here; posted ones cannot exist for this rule
            // because of the check above.
            await _calculationResultRepository.DeleteUnpostedTransactionsByRuleIdAsync(ruleId);

            await _ruleRepository.DeleteAsync(ruleId);

            await _createAuditLogCommandHandler.HandleAsync(new(auditRule));

            // On success the result carries the id of the deleted rule.
            return ruleId;
        }
    }
}
