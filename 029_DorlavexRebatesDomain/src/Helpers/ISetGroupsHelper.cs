/*
 * Creates or updates a rule's groups from group names, and tells whether new names match a rule's
 * existing groups.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Helpers
{
    public interface ISetGroupsHelper
    {
        Task CreateGroupsForRuleAsync(Rule rule, IEnumerable<string> groups);

        Task<bool> NewGroupsMatchExistingGroupsOnRuleAsync(int ruleId, IEnumerable<string> newGroups);

        Task UpdateGroupsForRuleAsync(Rule rule, IEnumerable<string> groups);
    }
}
