/*
 * Handles inclusions by passing the inclusion repository, rule repository, user and unit of work
 * to AbstractSetRestrictionOnRule; it declares nothing beyond its constructor, so any handling
 * comes from that base class.
 */
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.QueryHandlers;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

internal class SetIncludesOnRule : AbstractSetRestrictionOnRule, ISetIncludesOnRule
{
    public SetIncludesOnRule(IInclusionRepository inclusionRepository, IRuleRepository ruleRepository, IUser user,
        IUnitOfWork unitOfWork) : base(inclusionRepository, ruleRepository, user, unitOfWork)
    {
    }
}
