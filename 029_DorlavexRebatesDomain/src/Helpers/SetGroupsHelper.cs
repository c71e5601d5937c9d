using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.Helpers
{
    public class SetGroupsHelper : ISetGroupsHelper
    {
        private readonly IGroupRepository _groupRepository;

        public SetGroupsHelper(IGroupRepository groupRepository)
        {
            _groupRepository = groupRepository;
        }

        /// <summary>
        /// Compares as sets, so order and duplicate entries in newGroups make no difference, while
        /// the string comparison stays case-sensitive.
        /// </summary>
        public async Task<bool> NewGroupsMatchExistingGroupsOnRuleAsync(int ruleId, IEnumerable<string> newGroups)
        {
            var existingGroups = await _groupRepository.GetDescriptionsByRuleIdAsync(ruleId);
            var newGroupsSet = new HashSet<string>(newGroups);

            return existingGroups.SetEquals(newGroupsSet);
        }
        
        /// Updates the groups on the rule.
        /// If any groups don't already exist with that description then they are created automatically.
        /// Groups linked to the rule that are not in the <paramref name="groups"/> parameter, are unlinked from the rule but are not deleted.
        public async Task UpdateGroupsForRuleAsync(Rule rule, IEnumerable<string> groups)
        {
            // Missing groups have to exist first, so the lookup that follows can find them and
            // link them.
            await CreateMissingGroupsForProjectAsync(rule.ProjectId, groups);
            // Only groups that belong to the rule's project are linked, matched by exact
            // description.
            var matchingGroupsInProject = await GetMatchingGroupsInProject(rule.ProjectId, groups);
            await _groupRepository.UpdateGroupsForRuleAsync(rule.Id, matchingGroupsInProject);
        }

        /// Adds the groups to the rule.
        /// If any groups don't already exist with that description then they are created automatically.
        /// Groups linked to the rule that are not in the <paramref name="groups"/> parameter have no action performed.
        public async Task CreateGroupsForRuleAsync(Rule rule, IEnumerable<string> groups)
        {
            // The order is the same as in the update: create missing groups first, then resolve
            // them in the project.
            await CreateMissingGroupsForProjectAsync(rule.ProjectId, groups);
            var matchingGroupsInProject = await GetMatchingGroupsInProject(rule.ProjectId, groups);
            await _groupRepository.CreateGroupsForRuleAsync(rule.Id, matchingGroupsInProject);
        }

        /// <summary>
        /// groups.Contains is run for every project group, so groups is enumerated many times and
        /// should be a materialized collection.
        /// </summary>
        private async Task<IEnumerable<Group>> GetMatchingGroupsInProject(int projectId, IEnumerable<string> groups)
        {
            return (await _groupRepository.GetByProjectIdAsync(projectId))
                .Where(g => groups.Contains(g.Description))
                .ToList();
        }

        private async Task CreateMissingGroupsForProjectAsync(int projectId, IEnumerable<string> groups)
        {
            var existingGroupDescriptions = await _groupRepository.GetDescriptionsByProjectIdAsync(projectId);
            // Except removes duplicates, so each missing description is inserted only once. The
            // comparison is case-sensitive.
            var missingGroups = groups.Except(existingGroupDescriptions).ToList();
            foreach (var missingGroup in missingGroups)
            {
                // Inserts are awaited one after another, and a failure part-way leaves the earlier
                // groups already created.
                await _groupRepository.InsertAsync(new Group
                {
                    SetupID = projectId,
                    Description = missingGroup
                });
            }
        }
    }
}
