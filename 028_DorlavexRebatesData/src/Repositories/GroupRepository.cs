/*
 * Reads and writes RBTGroup rows, each belonging to a project through SetupID, and the
 * RBTMasterHeaderGroup link rows that attach groups to rules. Every call runs through the unit of
 * work's InvokeInSessionAsync. Per-project results of GetByProjectIdAsync are kept in a cache held
 * by this instance, which InsertAsync clears for the affected project; GetByProjectIdsAsync and
 * the rule queries always read the database. Replacing a rule's groups deletes its links and then
 * inserts the new ones inside one session call.
 */
using System;
using Dorlavex.Rebates.Domain.Entities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class GroupRepository : IGroupRepository
    {
        private const string BASE_FROM_CLAUSE = @"FROM RBTGroup g";
        private const string SELECT_CLAUSE = @"SELECT 
                g.ID, 
                g.SetupID, 
                g.Description";

        private readonly ISqlUnitOfWork _unitOfWork;
        /// <summary>
        /// Cache of each project's groups keyed by project ID; an entry stays until InsertAsync
        /// removes the one for the inserted group's project.
        /// </summary>
        private readonly ConcurrentDictionary<int, ImmutableHashSet<Group>> _groupCache =
            new ConcurrentDictionary<int, ImmutableHashSet<Group>>();

        public GroupRepository(ISqlUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// FROM clause that reaches rules through the link table, so mh.ID can be filtered on and
        /// selected as the rule ID.
        /// </summary>
        private readonly string JOINING_ON_RULES_FROM_CLAUSE =
            @"FROM RBTGroup g
            INNER JOIN RBTMasterHeaderGroup mhg ON g.ID = mhg.GroupID
            INNER JOIN RBTMasterHeader mh       ON mh.ID = mhg.MasterHeaderID";

        public async Task<IEnumerable<Group>> GetByProjectIdAsync(int projectId)
        {
            return await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // A cached set is returned without querying; on a miss the result is stored, so a
                // second call for the same project is served from memory.
                if (_groupCache.TryGetValue(projectId, out var cachedGroups))
                    return cachedGroups;

                var result = (await _unitOfWork.QueryAsync<Group>(SELECT_CLAUSE + " FROM RBTGroup g WHERE g.SetupID = @projectId", new { projectId })).ToImmutableHashSet();

                _groupCache[projectId] = result;
                return result;
            });
        }

        public async Task<IEnumerable<Group>> GetByProjectIdsAsync(IEnumerable<int> projectIds)
        {
            return await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<Group>(SELECT_CLAUSE + " FROM RBTGroup g WHERE g.SetupID IN @projectIds", new { projectIds }));
        }

        public async Task<IEnumerable<Group>> GetByRuleIdAsync(int ruleId)
        {
            return await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<Group>(SELECT_CLAUSE + $" {JOINING_ON_RULES_FROM_CLAUSE} WHERE mh.ID = @ruleId",
                new { ruleId }));
        }

        /// <summary>
        /// Each row carries its rule ID through the private GroupWithRuleId subclass. Example:
        /// group 5 linked to rules 1 and 2 yields two rows, one under each key; a rule with no
        /// groups gives an empty sequence from the lookup.
        /// </summary>
        public async Task<ILookup<int, Group>> GetByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            var groupsWithRuleIds = await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<GroupWithRuleId>(SELECT_CLAUSE + $", mh.ID as RuleId {JOINING_ON_RULES_FROM_CLAUSE} WHERE mh.ID in @ruleIds",
                new { ruleIds }));

            return groupsWithRuleIds.ToLookup(r => r.RuleId, r => r as Group);
        }

        /// <summary>
        /// Duplicate descriptions collapse into one entry; the groups come through the cache in
        /// GetByProjectIdAsync.
        /// </summary>
        public async Task<HashSet<string>> GetDescriptionsByProjectIdAsync(int projectId)
        {
            var groups = await GetByProjectIdAsync(projectId);

            return new HashSet<string>(groups.Select(g => g.Description));
        }

        public async Task<HashSet<string>> GetDescriptionsByRuleIdAsync(int ruleId)
        {
            var groups = await GetByRuleIdAsync(ruleId);

            return new HashSet<string>(groups.Select(g => g.Description));
        }

        public async Task<int> InsertAsync(Group group)
        {
            return await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // Drops the cached set for the group's project before inserting, so the next
                // GetByProjectIdAsync reads the new group from the database.
                _groupCache.TryRemove(group.SetupID, out _);

                group.ID = await _unitOfWork.ExecuteScalarAsync<int>(
                        @"INSERT INTO RBTGroup (SetupID, Description) VALUES (@SetupID, @Description) SELECT SCOPE_IDENTITY(); ",
                        group);

                return group.ID;
            });
        }

        public async Task RemoveGroupsFromRuleAsync(int ruleId)
        {
            await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.ExecuteAsync(
                @"DELETE FROM RBTMasterHeaderGroup WHERE MasterHeaderID = @ruleId", new { ruleId }));
        }

        /// <summary>
        /// Delete must come before create, otherwise the new links would be removed along with the
        /// old ones.
        /// </summary>
        public async Task UpdateGroupsForRuleAsync(int ruleId, IEnumerable<Group> groups)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                await RemoveGroupsFromRuleAsync(ruleId);
                await CreateGroupsForRuleAsync(ruleId, groups);
            });
        }

        /// <summary>
        /// Builds one parameter object per group pairing ruleId with the group's ID, which must
        /// already be set, as it is after InsertAsync.
        /// </summary>
        public async Task CreateGroupsForRuleAsync(int ruleId, IEnumerable<Group> groups)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
                await _unitOfWork.ExecuteAsync(
                    @"INSERT INTO RBTMasterHeaderGroup (MasterHeaderID, GroupID) VALUES (@MasterHeaderID, @GroupID)",
                    groups.Select(group => new { MasterHeaderID = ruleId, GroupID = group.ID })));
        }
        private class GroupWithRuleId : Group
        {
            public int RuleId { get; set; }
        }
    }
}
