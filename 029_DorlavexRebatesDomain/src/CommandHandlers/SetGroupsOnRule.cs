/*
 * Replaces a rule's groups, given as descriptions, inside one unit-of-work session and records an
 * audit entry. The handler rejects rule id 0 and asks the helper whether the requested
 * descriptions already match the rule's groups, stopping if they do. Otherwise it loads the rule,
 * has the helper update its groups, stamps the modified fields with the user name and saves the
 * rule. It then builds an audit from the rule and passes it to the audit log handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.Helpers;
using Dorlavex.Rebates.Domain.QueryHandlers;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public class SetGroupsOnRuleCommand
{
    public SetGroupsOnRuleCommand(int ruleId, IEnumerable<string> groupDescriptions)
    {
        GroupDescriptions = groupDescriptions;
        RuleId = ruleId;
    }

    /// <summary>
    /// Both properties are settable, so the command can be changed after it is built.
    /// </summary>
    public IEnumerable<string> GroupDescriptions { get; set; }

    public int RuleId { get; set; }
}

internal class SetGroupsOnRule : ISetGroupsOnRule
{
    private readonly ICreateAuditLog _auditLogCommandHandler;
    private readonly IGenerateRuleAudit _ruleAuditQueryHandler;
    private readonly IRuleRepository _ruleRepository;
    private readonly ISetGroupsHelper _setGroupsHelper;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IUser _user;

    public SetGroupsOnRule(ICreateAuditLog auditLogCommandHandler, IGenerateRuleAudit ruleAuditQueryHandler,
        IUnitOfWork unitOfWork, IUser user, IRuleRepository ruleRepository, ISetGroupsHelper setGroupsHelperHelper)
    {
        _auditLogCommandHandler = auditLogCommandHandler;
        _ruleAuditQueryHandler = ruleAuditQueryHandler;
        _ruleRepository = ruleRepository;
        _setGroupsHelper = setGroupsHelperHelper;
        _unitOfWork = unitOfWork;
        _user = user;
    }

    public async Task HandleAsync(SetGroupsOnRuleCommand command)
    {
        await _unitOfWork.InvokeInSessionAsync(async () =>
        {
            // Id 0 means a rule that has not been saved yet, so the call throws an
            // ArgumentException rather than returning an error.
            if (command.RuleId == 0)
                throw new ArgumentException("You must create the rule before adding groups to it.");
            
            var groupsSame = await _setGroupsHelper.NewGroupsMatchExistingGroupsOnRuleAsync(command.RuleId, command.GroupDescriptions);

            // Unchanged groups lead to no rule update and no audit entry.
            if (groupsSame)
                return;
            
            var rule = await _ruleRepository.GetByIdAsync(command.RuleId);

            await _setGroupsHelper.UpdateGroupsForRuleAsync(rule, command.GroupDescriptions);

            rule.UpdateModifiedFields(_user.Username);

            await _ruleRepository.UpdateAsync(rule);

            // The audit is built from the rule after its groups and modified fields have changed
            // and it has been saved.
            var auditQuery = new GenerateRuleAuditQuery(rule, false);
            var audit = await _ruleAuditQueryHandler.HandleAsync(auditQuery);
            await _auditLogCommandHandler.HandleAsync(new CreateAuditLogCommand(audit));
        });
    }
}
