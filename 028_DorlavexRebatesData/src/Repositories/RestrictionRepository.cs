/*
 * Shared logic for rule restriction tables that differ only by name, which the subclass
 * constructor supplies. Reads join each row to its rule and, through a left join, to RBTMapping
 * for the dimension name, so rows without a mapping still come back. Writes first find the
 * database of the rule's project, then for each restriction get or create a Branch mapping through
 * IMappingRepository and insert a row holding the mapping ID, the rule ID and the restriction's
 * code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal abstract class RestrictionRepository : IRestrictionRepository
    {
        private const string InsertionParameterMappingId = "MappingId";
        private const string InsertionParameterRuleId = "RuleId";
        private readonly IMappingRepository _mappingRepository;
        private readonly string _tableName;
        private readonly ISqlUnitOfWork _unitOfWork;

        protected RestrictionRepository(string tableName, ISqlUnitOfWork unitOfWork, IMappingRepository mappingRepository)
        {
            _tableName = tableName;
            _unitOfWork = unitOfWork;
            _mappingRepository = mappingRepository;
        }

        /// <summary>
        /// The table name is formatted into the SQL text, while the rule ID is bound as a
        /// parameter.
        /// </summary>
        public async Task DeleteByRuleIdAsync(int ruleId)
        {
            await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.ExecuteAsync(
                    $@"DELETE FROM {_tableName} WHERE MasterHeaderID = @ruleId",
                    new { ruleId }));
        }

        public async Task<IEnumerable<Restriction>> GetByRuleIdAsync(int ruleId)
        {
            return await GetByRuleIdsAsync(new List<int> { ruleId });
        }

        public async Task<IEnumerable<Restriction>> GetByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            // RebateID is filled from the rule header ID; BasedOnDimension is null where
            // RestrictBasedOn matches no mapping row.
            return await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<Restriction>(
                    $@"SELECT 
                        r.ID,
                        r.RestrictLinkField                 as 'BasedOnCode',
                        RestrictBasedOnMapping.MappedToName as 'BasedOnDimension',
                        mh.ID                               as 'RebateID'
                    FROM {_tableName} r
                    INNER JOIN RBTMasterHeader mh               ON mh.ID = r.MasterHeaderID 
                    LEFT JOIN RBTMapping RestrictBasedOnMapping ON r.RestrictBasedOn = RestrictBasedOnMapping.ID
                    WHERE mh.ID in @ruleIds",
                    new { ruleIds }
                )
            );
        }

        /// <summary>
        /// Removes every existing restriction of the rule before inserting, so the rule ends up
        /// with only the passed restrictions.
        /// </summary>
        public async Task UpdateRestrictionsForRule(int ruleId, IEnumerable<Restriction> restrictions)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                await DeleteByRuleIdAsync(ruleId);
                await CreateRestrictionsForRule(ruleId, restrictions);
            });
        }

        public async Task CreateRestrictionsForRule(int ruleId, IEnumerable<Restriction> restrictions)
        {
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                // The project's DatabaseId decides which source database the mappings are resolved
                // against.
                var databaseId = await _unitOfWork.ExecuteScalarAsync<int>(
                     @"SELECT DatabaseId FROM RBTSetup s
                INNER JOIN RBTMasterHeader mh ON mh.SetupID = s.ID
                WHERE mh.ID = @ruleId", new { ruleId });

                await _unitOfWork.ExecuteAsync(
                    $@"INSERT INTO {_tableName} (MasterHeaderID, RestrictBasedOn, RestrictLinkField) VALUES (@RuleId, @MappingId, @BasedOnCode)",
                    await CreateInsertionParameters(ruleId, databaseId, restrictions));
            });
        }

        private async Task<IEnumerable<DynamicParameters>> CreateInsertionParameters(int ruleId, int databaseId, IEnumerable<Restriction> restrictions)
        {
            var result = new List<DynamicParameters>();

            foreach (var restriction in restrictions)
            {
                // Starts from the restriction's public properties, which supply @BasedOnCode, and
                // then adds RuleId and MappingId.
                var parameters = new DynamicParameters(restriction);
                parameters.Add(InsertionParameterRuleId, ruleId);

                // Mappings are resolved one restriction at a time and always with the Branch type;
                // an existing mapping for the same name is reused instead of a second one being
                // created.
                var mappingId = await _mappingRepository.GetOrCreateMappingId(databaseId, restriction.BasedOnDimension, MappingType.Branch);
                parameters.Add(InsertionParameterMappingId, mappingId);

                result.Add(parameters);
            }

            return result;
        }
    }
}
