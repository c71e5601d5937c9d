/*
 * Groups belong to projects and are linked to rules. Reads come per project or per rule, singly or
 * batched, and the rule-link writes create, replace or remove a rule's whole set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores project groups and their links to rules.
    /// </summary>
    public interface IGroupRepository
    {
        Task CreateGroupsForRuleAsync(int ruleId, IEnumerable<Group> groups);
        Task<IEnumerable<Group>> GetByProjectIdAsync(int projectId);
        Task<IEnumerable<Group>> GetByProjectIdsAsync(IEnumerable<int> projectIds);
        Task<IEnumerable<Group>> GetByRuleIdAsync(int ruleId);
        /// <summary>
        /// Unlike the project batch read, this returns an ILookup, whose indexer yields an empty
        /// sequence for a key with no groups instead of throwing.
        /// </summary>
        Task<ILookup<int, Group>> GetByRuleIdsAsync(IEnumerable<int> ruleIds);
        /// <summary>
        /// Descriptions come back as a HashSet, so each appears once and membership checks are
        /// cheap.
        /// </summary>
        Task<HashSet<string>> GetDescriptionsByProjectIdAsync(int projectId);
        Task<HashSet<string>> GetDescriptionsByRuleIdAsync(int ruleId);
        Task<int> InsertAsync(Group group);
        Task RemoveGroupsFromRuleAsync(int ruleId);
        Task UpdateGroupsForRuleAsync(int ruleId, IEnumerable<Group> groups);
    }
}
