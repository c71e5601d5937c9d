/*
 * Resolves display names for entity identifiers that are each scoped to a project. Identifiers are
 * grouped by project id. For each group the project is loaded, its DatabaseId picks a source
 * database service from the factory, and that service names the group's identifiers in one call.
 * The returned names are re-keyed with the project id and merged into one dictionary, so the same
 * entity in two projects stays two entries.
 */
using System;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    public readonly partial struct EntityIdentifierWithProjectId
    {
        public readonly EntityIdentifier EntityIdentifier;
        public readonly int ProjectId;

        public EntityIdentifierWithProjectId(int projectId, EntityIdentifier entityIdentifier)
        {
            ProjectId = projectId;
            EntityIdentifier = entityIdentifier;
        }

        /// <summary>
        /// Boxed comparison delegates to the typed Equals overload of this partial struct. Any
        /// other type, or null, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is EntityIdentifierWithProjectId other)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// The hash mixes both fields, so Distinct and dictionary lookups treat the pair, not the
        /// entity alone, as the key.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(EntityIdentifier, ProjectId);
        }
    }

    internal class GetEntityNamesByProjectIds : IGetEntityNamesByProjectIds
    {
        public GetEntityNamesByProjectIds(ISourceDatabaseServiceFactory sourceDatabaseServiceFactory, IProjectRepository projectRepository)
        {
            SourceDatabaseServiceFactory = sourceDatabaseServiceFactory;
            ProjectRepository = projectRepository;
        }

        private IProjectRepository ProjectRepository { get; }
        private ISourceDatabaseServiceFactory SourceDatabaseServiceFactory { get; }

        public async Task<IDictionary<EntityIdentifierWithProjectId, string>> HandleAsync(GetEntityNamesByProjectIdsQuery byProjectIdsQuery)
        {
            var results = new Dictionary<EntityIdentifierWithProjectId, string>();

            // Grouping gives one project read and one source database call per distinct project,
            // not per identifier.
            var groupedByProject = byProjectIdsQuery.EntityIdentifiers.GroupBy(i => i.ProjectId);

            foreach (var projectIdentifiers in groupedByProject)
            {
                var project = await ProjectRepository.GetByIdAsync(projectIdentifiers.Key);

                // Reading .Value on a null DatabaseId throws InvalidOperationException, so every
                // project in the query needs a database id.
                int databaseServiceId = project.DatabaseId.Value;
                var namesByIdentifiers = await SourceDatabaseServiceFactory.Create(databaseServiceId).GetEntityNamesAsync(projectIdentifiers.Select(i => i.EntityIdentifier));

                // Keys are rebuilt from the loaded project's ID around each identifier the source
                // database returned.
                results.AddRange(namesByIdentifiers.ToDictionary(kv => new EntityIdentifierWithProjectId(project.ID, kv.Key), kv => kv.Value));
            }

            return results;
        }
    }

    public class GetEntityNamesByProjectIdsQuery : IQuery<IDictionary<EntityIdentifierWithProjectId, string>>
    {
        public GetEntityNamesByProjectIdsQuery(IEnumerable<EntityIdentifierWithProjectId> entityIdentifiers)
        {
            EntityIdentifiers = entityIdentifiers;
        }

        public IEnumerable<EntityIdentifierWithProjectId> EntityIdentifiers { get; }
    }
}
