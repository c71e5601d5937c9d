/*
 * Resolves entity names for rule-scoped identifiers. It maps each rule to its project and then
 * delegates to the project-scoped name query. Rules in the same project share one request per
 * entity, and the result is keyed back to the identifiers exactly as the query gave them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GetEntityNamesByRuleIds : IGetEntityNamesByRuleIds
    {
        public GetEntityNamesByRuleIds(ISourceDatabaseServiceFactory sourceDatabaseServiceFactory,
                                        IProjectRepository projectRepository,
                                        IRuleRepository ruleRepository,
                                        IGetEntityNamesByProjectIds getEntityNamesByProjectIds)
        {
            RuleRepository = ruleRepository;
            GetEntityNamesByProjectIds = getEntityNamesByProjectIds;
        }

        private IGetEntityNamesByProjectIds GetEntityNamesByProjectIds { get; }
        private IRuleRepository RuleRepository { get; }

        public async Task<IDictionary<EntityIdentifierWithRuleId, string>> HandleAsync(GetEntityNamesByRuleIdsQuery query)
        {
            var projectIdsForRuleIds = await RuleRepository.GetProjectIdsForRuleIds(query.EntityIdentifiers.Select(i => i.RuleId));

            // Distinct relies on the pair's equality. Rules 1 and 2, both in project 10 and both
            // naming entity X, produce a single (10, X) request.
            var entityIdentifiersWithProjectIds = query.EntityIdentifiers
                .Select(i => new EntityIdentifierWithProjectId(projectIdsForRuleIds[i.RuleId], i.EntityIdentifier))
                .Distinct();

            var resultsByProject = await GetEntityNamesByProjectIds.HandleAsync(new GetEntityNamesByProjectIdsQuery(entityIdentifiersWithProjectIds));

            // Results are keyed by the original identifiers, so a duplicate in the query makes
            // ToDictionary throw ArgumentException. An identifier for which the source database
            // returned no name maps to null.
            return query.EntityIdentifiers.ToDictionary(i => i, i =>
            {
                var projectId = projectIdsForRuleIds[i.RuleId];
                var projectScopedEntityIdentifier = new EntityIdentifierWithProjectId(projectId, i.EntityIdentifier);
                if (!resultsByProject.ContainsKey(projectScopedEntityIdentifier)) return null;
                return resultsByProject[projectScopedEntityIdentifier];
            });
        }
    }
}
