/*
 * Copies existing rules one at a time, inside one unit-of-work session. For each requested ID the
 * handler loads the rule and resets its identity and audit fields. It renames the rule to a name
 * not yet used in its project and inserts it. The ID returned by the insert is then used to copy
 * the source's brackets (for some types), inclusions, exclusions and groups, and an audit log
 * entry is written for the copy. The inserted rules are returned in the order their IDs were
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.QueryHandlers;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    public class CloneRulesCommand
    {
        public CloneRulesCommand(IEnumerable<int> ruleIds)
        {
            RuleIds = ruleIds;
        }

        public IEnumerable<int> RuleIds { get; }
    }

    internal class CloneRules : ICloneRules
    {
        private readonly IBracketRepository _bracketRepository;
        private readonly ICreateAuditLog _createAuditLogHandler;
        private readonly IExclusionRepository _exclusionRepository;
        private readonly IGroupRepository _groupRepository;
        private readonly IInclusionRepository _inclusionRepository;
        private readonly IGenerateRuleAudit _ruleAuditQueryHandler;
        private readonly IRuleRepository _ruleRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUser _user;

        public CloneRules(
            IUnitOfWork unitOfWork,
            IRuleRepository ruleRepository,
            IBracketRepository bracketRepository,
            IInclusionRepository inclusionRepository,
            IExclusionRepository exclusionRepository,
            IGroupRepository groupRepository,
            IUser user,
            ICreateAuditLog createAuditLogHandler,
            IGenerateRuleAudit ruleAuditQueryHandler
        )
        {
            _unitOfWork = unitOfWork;
            _bracketRepository = bracketRepository;
            _createAuditLogHandler = createAuditLogHandler;
            _exclusionRepository = exclusionRepository;
            _groupRepository = groupRepository;
            _inclusionRepository = inclusionRepository;
            _ruleAuditQueryHandler = ruleAuditQueryHandler;
            _ruleRepository = ruleRepository;
            _user = user;
        }

        public async Task<IEnumerable<Rule>> HandleAsync(CloneRulesCommand command)
        {
            // All reads and writes for every requested rule run inside the one session callback,
            // so the whole batch shares that session.
            return await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                var clonedRules = new List<Rule>();
                
                foreach (var ruleToCloneId in command.RuleIds)
                {
                    var rule = await _ruleRepository.GetByIdAsync(ruleToCloneId);

                    // A missing ID throws ArgumentException, which ends the loop; no list is
                    // returned for rules copied before it.
                    if (rule == null)
                    {
                        throw new ArgumentException($"Rule ID '{ruleToCloneId}' does not exist");
                    }

                    // The loaded entity itself becomes the copy. Zeroing Id and setting IsNew
                    // before InsertAsync stops it carrying the source's identity, and LastPosted
                    // is cleared so the copy has no posting time.
                    rule.Id = 0;
                    rule.IsNew = true;
                    rule.Modified = DateTime.UtcNow;
                    rule.ModifiedBy = _user.Username;
                    rule.LastPosted = null;

                    // Names are fetched afresh for each rule in the loop, using the source's
                    // ProjectId, which the copy keeps.
                    var existingNames = await GetExistingNames(rule.ProjectId);
                    rule.Name = Utilities.CreateUniqueName(rule.Name, existingNames);

                    // The returned ID replaces the zero and is the target for every child copy
                    // below, so those steps must come after the insert.
                    rule.Id = await _ruleRepository.InsertAsync(rule);

                    // Type is still the source's value; only Payable and Unknown rules get their
                    // brackets copied, and other types get none.
                    if (rule.Type == RebateType.Payable || rule.Type == RebateType.Unknown)
                    {
                        // Children are read by the original ID and written under the new one.
                        var brackets = await _bracketRepository.GetByRuleIdAsync(ruleToCloneId);
                        await _bracketRepository.UpdateBracketsForRuleAsync(rule.Id, brackets);
                    }

                    var inclusions = await _inclusionRepository.GetByRuleIdAsync(ruleToCloneId);
                    await _inclusionRepository.UpdateRestrictionsForRule(rule.Id, inclusions);

                    var exclusions = await _exclusionRepository.GetByRuleIdAsync(ruleToCloneId);
                    await _exclusionRepository.UpdateRestrictionsForRule(rule.Id, exclusions);
                    
                    var groups = await _groupRepository.GetByRuleIdAsync(ruleToCloneId);
                    await _groupRepository.UpdateGroupsForRuleAsync(rule.Id, groups);
                    
                    // The audit is built from the saved copy, so it carries the new ID and the
                    // unique name.
                    var ruleAudit = await _ruleAuditQueryHandler.HandleAsync(new GenerateRuleAuditQuery(rule, false));
                    await _createAuditLogHandler.HandleAsync(new CreateAuditLogCommand(ruleAudit));

                    clonedRules.Add(rule);
                }

                return clonedRules;
            });
        }

        /// <summary>
        /// Returns the name of each rule the repository gives for the project, for the uniqueness
        /// check.
        /// </summary>
        private async Task<IEnumerable<string>> GetExistingNames(int projectId)
        {
            var existingRules = await _ruleRepository.GetByProjectIdAsync(projectId);
            return existingRules.Select(rule => rule.Name);
        }
    }
}
