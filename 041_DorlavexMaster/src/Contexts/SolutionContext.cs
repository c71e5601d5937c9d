/*
 * Manages solutions: plain creation and lookup, paged listing, deletion, installing and upgrading
 * from solution templates, and moving ownership between users. Install, Upgrade and Delete each
 * check the "Administration_Solutions" permission and then hand the real work to an
 * InstalledSolution built with this context's collaborators and the context itself. Install and
 * Upgrade validate the supplied mapping and the template before any change, and strip deprecated
 * integrations from the template so they are never applied. Source links and ownership changes are
 * made on tracked entities without saving, so the caller must call SaveChanges afterwards.
 */
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Master.Entities;
using Dorlavex.QueryModels;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Helpers;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.PostSyncActions;

namespace Dorlavex.Master.Contexts
{
    internal class SolutionContext : MasterEntityContext<Dorlavex.Master.Models.Solution, EFSolution>, IInternalSolutionContext, ISolutionContext, IEntityTypeContext<Dorlavex.Master.Models.Solution, EFSolution>, IUserTransferrable
    {
        public SolutionContext(SharedModels.IAuthorisationRequestor authorisationUser, ICustomPeriodTypeContext customPeriodTypeContext, IMasterEntities masterEntities, ISyncEntities syncEntities, MasterContext master,
            IDatabaseBuildFlagManager databaseBuildFlagManager, ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, IInternalFavouriteContext favourites,
            ISolutionTemplateIntegrationFilter integrationFilter, IPostSyncActionSolutionService postSyncActionSolutionService)
            : base(master, masterEntities, authorisationUser)
        {
            CustomPeriodTypeContext = customPeriodTypeContext;
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            Favourites = favourites;
            MasterEntities = masterEntities;
            SyncEntities = syncEntities;
            IntegrationFilter = integrationFilter;
            PostSyncActionSolutionService = postSyncActionSolutionService;
        }

        private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private IInternalFavouriteContext Favourites { get; }
        private IMasterEntities MasterEntities { get; }
        private ISyncEntities SyncEntities { get; }
        private ISolutionTemplateIntegrationFilter IntegrationFilter { get; }
        private IPostSyncActionSolutionService PostSyncActionSolutionService { get; }

        public void Authorise()
        {
            // Throws NotAuthorisedException unless the current user holds the
            // "Administration_Solutions" permission; Install, Upgrade and Delete call this first.
            if (!AuthorisationUser.IsAuthorised("Administration_Solutions"))
            {
                throw new NotAuthorisedException();
            }
        }

        public void Create(Dorlavex.Master.Models.Solution model)
        {
            // Maps and saves the model directly, with no authorisation check or template
            // validation, and copies the generated ID back to the model.
            var entity = new EFSolution();
            MapModelToEntity(model, entity);
            MasterEntities.EFSolutions.Add(entity);
            MasterEntities.SaveChanges();
            model.ID = entity.ID;
        }

        public void Delete(int id, bool keepItems = false)
        {
            // The entity is loaded before the permission check, then deletion is delegated to
            // InstalledSolution; keepItems is passed straight through to it.
            var entity = GetEntityByID(id);
            Authorise();

            var installedSolution = new InstalledSolution(entity, Master, MasterEntities, PostSyncActionSolutionService, CustomPeriodTypeContext, this, SyncEntities, DatabaseBuildFlagManager,
                SyncItemDatabaseObjectRepository, Favourites);

            installedSolution.Delete(keepItems);
        }

        public void UnlinkSourceFromSolution(EFSource sourceEntity, EFSolution solutionEntity)
        {
            // SingleOrDefault returns null when no link exists, so unlinking a source that is not
            // linked does nothing; more than one link for the same source throws.
            var link = solutionEntity.SolutionSources.SingleOrDefault(solutionSource => solutionSource.SourceID == sourceEntity.ID);
            if (link == null)
            {
                return;
            }

            // Only marks the link for removal; nothing is saved here, so the caller must call
            // SaveChanges.
            MasterEntities.EFSolutionSources.Remove(link);
        }

        public IEnumerable<Dorlavex.Master.Models.Solution> GetAll() 
        {
            // Uses a PageRequest with its default values, so the result covers whatever page those
            // defaults select, and only the Results are returned.
            var pageRequest = new PageRequest();
            return GetAll(pageRequest).Results;
        }

        public IList<string> GetAllSolutionNames()
        {
            // Built on GetAll(), so it carries the same default paging.
            return GetAll().Select(s => s.Name).ToList();
        }

        public PageResponse<Dorlavex.Master.Models.Solution> GetAll(PageRequest request)
        {
            // A null filter means only the request's sort column, direction, skip and take shape
            // the query; filteredCount comes back through the out parameter.
            var models = Query(out var filteredCount, null, request.SortColumn, request.SortDescending, request.Skip, request.Take);
            return new PageResponse<Dorlavex.Master.Models.Solution>(CreateModelsFromEntities(models), filteredCount);  
        }

        public IEnumerable<Dorlavex.Master.Models.Solution> GetAllForSource(int sourceID)
        {
            var entities = MasterEntities.EFSolutions.Where(s => s.SolutionSources.Any(ss => ss.SourceID == sourceID));
            return CreateModelsFromEntities(entities);
        }

        public void DeleteAllLinkedToSource(int sourceID)
        {
            foreach (var model in GetAllForSource(sourceID))
            {
                // Each call goes through Delete with keepItems false, so the permission is checked
                // again for every solution and its items are not kept.
                Delete(model.ID); 
            }
        }

        public Dorlavex.Master.Models.Solution GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Install(Dorlavex.Master.Models.Solutions.Solution solution, Mapping mapping = null)
        {
            Authorise();

            // Mappings are checked against the template before anything else, then existing
            // solutions are loaded so the install validator can compare the template with what is
            // already installed.
            SolutionTemplateMappingsValidator.ValidateMappingsProvidedWithSolution(solution, mapping);

            var existingSolutions = CreateModelsFromEntities(MasterEntities.EFSolutions);

            SolutionTemplateInstallValidator.Validate(solution, existingSolutions);

            // Deprecated integrations are removed before InstalledSolution is built, so they are
            // never created from the template.
            solution.Integrations = IntegrationFilter.FilterDeprecatedIntegrations(solution.Integrations);

            var installedSolution = new InstalledSolution(solution, Master, MasterEntities, PostSyncActionSolutionService, CustomPeriodTypeContext, this, SyncEntities, DatabaseBuildFlagManager,
                SyncItemDatabaseObjectRepository, Favourites);

            installedSolution.CreateFromTemplate(mapping);
        }

        /// <summary>
        /// Explicit implementation, so transfer is reached through the IUserTransferrable interface
        /// and simply delegates to TransferOwnership.
        /// </summary>
        void IUserTransferrable.Transfer(EFUser fromUser, EFUser toUser)
        {
            TransferOwnership(fromUser, toUser);
        }

        public void Upgrade(int solutionID, Dorlavex.Master.Models.Solutions.Solution differentVersionSolution, Mapping mapping = null)
        {
            Authorise();

            SolutionTemplateMappingsValidator.ValidateMappingsProvidedWithSolution(differentVersionSolution, mapping);

            var entity = GetEntityByID(solutionID);

            // The new template version is validated against the installed entity, not the model,
            // before deprecated integrations are filtered and the upgrade is delegated.
            SolutionTemplateUpgradeValidator.Validate(differentVersionSolution, entity);

            differentVersionSolution.Integrations = IntegrationFilter.FilterDeprecatedIntegrations(differentVersionSolution.Integrations);

            var installedSolution = new InstalledSolution(entity, Master, MasterEntities, PostSyncActionSolutionService, CustomPeriodTypeContext, this, SyncEntities, DatabaseBuildFlagManager,
                SyncItemDatabaseObjectRepository, Favourites);

            installedSolution.Upgrade(differentVersionSolution, mapping);
        }

        public IEnumerable<EFSource> GetLinkedSourcesForSolution(EFSolution solutionEntity)
        {
            var sourcesIDs = solutionEntity.SolutionSources.Select(ss => ss.SourceID);
            // Source IDs come from the master link table and are matched against sources in the
            // sync entity set, so the two sets are joined by ID rather than by navigation.
            return SyncEntities.EFSources.Where(s => sourcesIDs.Contains(s.ID));
        }

        internal void TransferOwnership(EFUser fromUser, EFUser toUser)
        {
            // Changes tracked entities only; saving is left to the caller.
            foreach (var solution in fromUser.Solutions)
            {
                ChangeSolutionOwnership(solution, toUser);
            }
        }

        private void ChangeSolutionOwnership(EFSolution solutionEntity, EFUser newOwnerEntity)
        {
            solutionEntity.Owner = newOwnerEntity;

            // Favourites and dashboards attached to the solution move to the new owner along with
            // it.
            foreach (var favourite in solutionEntity.Favourites)
            {
                favourite.Owner = newOwnerEntity;
            }

            foreach (var dashboard in solutionEntity.Dashboards)
            {
                dashboard.Owner = newOwnerEntity;
            }
        }
    }
}
