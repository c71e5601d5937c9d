/*
 * Replaces the restrictions on one rule and marks the rule as modified, inside one unit-of-work
 * session. The command names the rule and the full restriction set. The abstract handler receives
 * its restriction repository through a subclass constructor, so each concrete subclass decides
 * which restriction store is written, while the rule stamping is shared.
 */
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    public class SetRestrictionsOnRuleCommand
    {
        public SetRestrictionsOnRuleCommand(int ruleId, IEnumerable<Restriction> restrictions)
        {
            RuleId = ruleId;
            Restrictions = restrictions;
        }
        public IEnumerable<Restriction> Restrictions { get; set; }
        public int RuleId { get; set; }
    }

    internal abstract class AbstractSetRestrictionOnRule : IAsyncCommandHandler<SetRestrictionsOnRuleCommand>
    {
        private readonly IRestrictionRepository _restrictionRepository;
        private readonly IRuleRepository _ruleRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUser _user;

        protected AbstractSetRestrictionOnRule(IRestrictionRepository restrictionRepository, IRuleRepository ruleRepository, IUser user, IUnitOfWork unitOfWork)
        {
            _restrictionRepository = restrictionRepository;
            _ruleRepository = ruleRepository;
            _user = user;
            _unitOfWork = unitOfWork;
        }

        public async Task HandleAsync(SetRestrictionsOnRuleCommand command)
        {

            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // The restrictions are written first. The rule is then reloaded, Modified and
                // ModifiedBy are set to the current UTC time and user, and the rule is saved, so a
                // restriction change is recorded on the rule itself.
                await _restrictionRepository.UpdateRestrictionsForRule(command.RuleId, command.Restrictions);

                var rule = await _ruleRepository.GetByIdAsync(command.RuleId);
                
                rule.Modified = DateTime.UtcNow;
                rule.ModifiedBy = _user.Username;
                
                await _ruleRepository.UpdateAsync(rule);
            });
        }
    }
}
