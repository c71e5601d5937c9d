/*
 * Stores and reads build-log records for databases. Add maps a model to an entity and saves it
 * straight away. The readers filter EFLogBuilds, page them through EntityQueryFactory, and turn
 * each entity into a LogBuild with a local CreateModelFromEntity that also sets Extant by checking
 * whether the database still exists. History and summary objects are built over the live entity
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    public class LogBuildContext : EntityContext<LogBuild, EFLogBuild>, ILogBuildContext, IBuildHistoryRepository
    {
        private IMasterEntities MasterEntities { get; }

        public LogBuildContext(IMasterEntities masterEntities) : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        /// <summary>
        /// Saves at once, so the build record is stored independently of any later work.
        /// </summary>
        public void Add(LogBuild logBuild)
        {
            var entity = CreateEntityFromModel(logBuild);

            EntityDBSet.Add(entity);
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Requires VersionID to equal versionNumber, so a null versionNumber matches no row. Picks
        /// the latest EndTime and returns null when nothing matches.
        /// </summary>
        public LogBuild FindLatestForDatabase(int databaseID, int? versionNumber)
        {
            var latestEntityForDatabase = EntityDBSet.Where(lb => lb.DatabaseID == databaseID && lb.VersionID.HasValue && lb.VersionID == versionNumber)
                                                     .OrderByDescending(x => x.EndTime)
                                                     .FirstOrDefault();

            return latestEntityForDatabase == null ? null : CreateModelFromEntity(latestEntityForDatabase);
        }

        public PageResponse<LogBuild> GetAllForDatabase(int databaseID, PageRequest request)
        {
            var entitiesForDatabase = MasterEntities.EFLogBuilds.Where(lb => lb.DatabaseID == databaseID);
            var (entitiesToReturn, totalCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entitiesForDatabase, request);
            return new PageResponse<LogBuild>(CreateModelsFromEntities(entitiesToReturn), totalCount);
        }

        public PageResponse<LogBuild> GetAll(PageRequest request, string search)
        {
            // A null search returns every log; otherwise the database name is matched by
            // case-insensitive substring, so an empty string also matches all. Newest start time
            // comes first.
            var entities = MasterEntities.EFLogBuilds
                                         .Where(log => search == null || (search != null && log.Database.ToLower().Contains(search.ToLower()))
                                         ).OrderByDescending(log => log.StartTime);
            var (entitiesToReturn, totalCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entities, request);
            return new PageResponse<LogBuild>(CreateModelsFromEntities(entitiesToReturn), totalCount);
        }

        public LogBuild GetByIdOrThrow(int logId)
        {
            // Single throws when no log, or more than one log, has this ID.
            return CreateModelFromEntity(MasterEntities.EFLogBuilds.Single(log => log.ID == logId));
        }

        public IBuildHistory GetBuildHistory(int databaseID)
        {
            return new BuildHistory(databaseID, EntityDBSet);
        }

        public IBuildSummaries GetBuildSummaries(IEnumerable<int> databaseIds)
        {
            return new BuildSummaries(databaseIds, MasterEntities.EFDatabases, EntityDBSet);
        }

        /// <summary>
        /// Every model built through this class gets Extant set. Each call runs its own existence
        /// query, so a page of N logs costs N extra lookups.
        /// </summary>
        private LogBuild CreateModelFromEntity(EFLogBuild entity)
        {
            var createdEntity = base.CreateModelFromEntity(entity);
            ApplyCalculatedProperties(createdEntity);
            return createdEntity;
        }

        private IEnumerable<LogBuild> CreateModelsFromEntities(IEnumerable<EFLogBuild> entities)
        {
            // Select is lazy, so the Extant queries run only when the result is enumerated.
            return entities.Select(CreateModelFromEntity);
        }

        private void ApplyCalculatedProperties(LogBuild logBuild)
        {
            logBuild.Extant = MasterEntities.EFDatabases.Any(database => database.ID == logBuild.DatabaseID);
        }
    }
}
