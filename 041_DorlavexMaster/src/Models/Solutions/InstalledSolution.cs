/*
 * Wraps one solution install, either an existing EFSolution or a Solution template not yet
 * installed, and runs the install, upgrade and removal steps on it. The constructor used fixes
 * what is allowed: a template instance may call CreateFromTemplate once, after which it holds the
 * resulting entity and can also be upgraded or deleted; an entity instance may call Upgrade or
 * Delete. Each operation opens the master and sync SQL connections if they are closed. Installing
 * and upgrading are handed to SolutionInstallProcessor and SolutionUpgradeProcessor, while Delete
 * does its own work inside one transaction and then clears the instance so that no further call
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions.Entities;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.QueryModels;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;

namespace Dorlavex.Master.Models.Solutions
{
    internal class InstalledSolution
    {
        private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private MasterContext MasterContext { get; }
        private IMasterEntities MasterEntities { get; }
        private IPostSyncActionSolutionService PostSyncActionSolutionService { get; }
        private IInternalSolutionContext SolutionContext { get; }
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        /// <summary>
        /// Has a setter only so Destroy can clear it; it is null for instances built from an
        /// entity.
        /// </summary>
        private Solution Template { get; set; }
        private ISyncEntities SyncEntities { get; }
        private IInternalFavouriteContext Favourites { get; }
        /// <summary>
        /// Null until CreateFromTemplate succeeds on a template instance, and null again after
        /// Delete.
        /// </summary>
        public EFSolution SolutionEntity { get; private set; }

        public InstalledSolution(EFSolution solutionEntity,
            MasterContext masterContext,
            IMasterEntities masterEntities,
            IPostSyncActionSolutionService postSyncActionSolutionService,
            ICustomPeriodTypeContext customPeriodTypeContext,
            IInternalSolutionContext solutionContext,
            ISyncEntities syncEntities,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            IInternalFavouriteContext favourites)
            : this(masterContext, masterEntities, postSyncActionSolutionService, customPeriodTypeContext, solutionContext, syncEntities, databaseBuildFlagManager, syncItemDatabaseObjectRepository, favourites)
        {
            // An entity with ID 0 counts as not yet stored, so only saved solutions can be wrapped
            // this way.
            if (solutionEntity == null || solutionEntity.ID == 0)
            {
                throw new ArgumentException();
            }

            this.SolutionEntity = solutionEntity;
        }

        public InstalledSolution(Solution template,
            MasterContext masterContext,
            IMasterEntities masterEntities,
            IPostSyncActionSolutionService postSyncActionSolutionService,
            ICustomPeriodTypeContext customPeriodTypeContext,
            IInternalSolutionContext solutionContext,
            ISyncEntities syncEntities,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            IInternalFavouriteContext favourites)
            : this(masterContext, masterEntities, postSyncActionSolutionService, customPeriodTypeContext, solutionContext, syncEntities, databaseBuildFlagManager, syncItemDatabaseObjectRepository, favourites)
        {
            this.Template = template ?? throw new ArgumentNullException("template");
        }

        /// <summary>
        /// Shared by both public constructors; it stores services only, and each public constructor
        /// then sets Template or SolutionEntity.
        /// </summary>
        private InstalledSolution(MasterContext masterContext, IMasterEntities masterEntities, IPostSyncActionSolutionService postSyncActionSolutionService, ICustomPeriodTypeContext customPeriodTypeContext, IInternalSolutionContext solutionContext, ISyncEntities syncEntities, IDatabaseBuildFlagManager databaseBuildFlagManager, ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, IInternalFavouriteContext favourites)
        {
            this.CustomPeriodTypeContext = customPeriodTypeContext;
            this.DatabaseBuildFlagManager = databaseBuildFlagManager;
            this.SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            this.MasterContext = masterContext;
            this.MasterEntities = masterEntities;
            this.PostSyncActionSolutionService = postSyncActionSolutionService;
            this.SolutionContext = solutionContext;
            this.SyncEntities = syncEntities;
            this.Favourites = favourites;
        }

        /// <summary>
        /// Connections are opened before the state check, so even a rejected call leaves them open.
        /// Throws unless built from a template and not yet installed; mapping, which may be null,
        /// goes to the processor unchanged.
        /// </summary>
        public void CreateFromTemplate(Mapping mapping = null)
        {
            this.PreparePlainConnections();

            if (this.Template == null || this.SolutionEntity != null)
            {
                throw new InvalidOperationException();
            }

            var installProcessor = new SolutionInstallProcessor(this.Template, this.MasterContext, this.DatabaseBuildFlagManager, this.SyncItemDatabaseObjectRepository, this.SyncEntities, this.MasterEntities, this.PostSyncActionSolutionService, mapping);
            installProcessor.Process();
            this.SolutionEntity = installProcessor.ResultantSolutionEntity;
        }

        /// <summary>
        /// With keepItems true every item is detached from the solution and the solution row stays
        /// with Linked false; with false the items and the solution row are deleted. Both paths
        /// unlink sync sources, and all changes share one transaction that commits only after
        /// SaveChanges succeeds; if anything throws first, the transaction is disposed uncommitted
        /// and Destroy is not reached.
        /// </summary>
        public void Delete(bool keepItems)
        {
            this.ThrowIfNotExistingInstalledSolution();

            this.PreparePlainConnections();

            using (var transaction = this.MasterEntities.Database.BeginTransaction())
            {
                if (keepItems)
                {
                    // The user is loaded through MasterEntities.Find so that the owner added below
                    // is an entity of the same context that saves.
                    var user = this.MasterContext.Users.GetDorlavexUser();
                    var currentMasterEntityUser = this.MasterEntities.EFUsers.Find(user.ID);

                    foreach (var database in this.SolutionEntity.Databases.ToList())
                    {
                        database.SolutionID = null;

                        // The Contains check keeps the current user from being added twice to a
                        // database's owners.
                        if (!database.Owners.Contains(currentMasterEntityUser))
                        {
                            database.Owners.Add(currentMasterEntityUser);
                        }
                    }

                    foreach (var dashboard in this.SolutionEntity.Dashboards.ToList())
                    {
                        dashboard.SolutionID = null;
                    }

                    foreach (var favourite in this.SolutionEntity.Favourites.ToList())
                    {
                        favourite.SolutionID = null;
                    }

                    foreach (var export in this.SolutionEntity.Exports.ToList())
                    {
                        export.SolutionID = null;
                    }

                    // Connectors also lose SolutionItemIdentifier, the hashed signature that tied
                    // them to a solution item.
                    foreach (var connector in this.SolutionEntity.DorlavexConnects.ToList())
                    {
                        connector.SolutionID = null;
                        connector.SolutionItemIdentifier = null;
                    }

                    // Period types can belong to several solutions, so only this solution's link
                    // is removed and the type itself stays.
                    foreach (var customPeriodType in this.SolutionEntity.CustomPeriodTypes.ToList())
                    {
                        customPeriodType.Solutions.Remove(this.SolutionEntity);
                    }

                    foreach (var link in this.SolutionContext.GetLinkedSourcesForSolution(this.SolutionEntity).ToList())
                    {
                        this.SolutionContext.UnlinkSourceFromSolution(link, this.SolutionEntity);
                    }

                    this.SolutionEntity.Linked = false;
                }
                else
                {
                    foreach (var database in this.SolutionEntity.Databases.ToList())
                    {
                        this.MasterContext.DatabaseRepository.Delete(database);
                    }

                    foreach (var dashboard in this.SolutionEntity.Dashboards.ToList())
                    {
                        this.MasterContext.InternalDashboards.DeleteForSolution(dashboard, false);
                    }

                    foreach (var favourite in this.SolutionEntity.Favourites.ToList())
                    {
                        this.Favourites.Delete(favourite, false);
                    }

                    foreach (var export in this.SolutionEntity.Exports.ToList())
                    {
                        this.MasterContext.CustomActions.Delete(export);
                    }

                    var dorlavexConnectIds = this.SolutionEntity.DorlavexConnects.Select(connector => connector.ID);
                    this.MasterContext.DorlavexConnectContext.Delete(dorlavexConnectIds);

                    // A period type linked to this solution alone (Count 1) is deleted; one shared
                    // with other solutions only loses this link.
                    foreach (var customPeriodType in this.SolutionEntity.CustomPeriodTypes.ToList())
                    {
                        if (customPeriodType.Solutions.Count == 1)
                        {
                            this.CustomPeriodTypeContext.RemoveById(customPeriodType.ID);
                        }
                        else
                        {
                            customPeriodType.Solutions.Remove(this.SolutionEntity);
                        }
                    }

                    foreach (var link in this.SolutionContext.GetLinkedSourcesForSolution(this.SolutionEntity).ToList())
                    {
                        this.SolutionContext.UnlinkSourceFromSolution(link, this.SolutionEntity);
                    }

                    this.MasterEntities.EFSolutions.Remove(this.SolutionEntity);
                }

                // SaveChanges must run before Commit so the pending changes are written inside the
                // transaction.
                this.MasterEntities.SaveChanges();
                transaction.Commit();
            }

            // Runs only after a successful commit; afterwards both references are null, so
            // Upgrade, Delete and CreateFromTemplate all throw InvalidOperationException.
            this.Destroy();
        }

        /// <summary>
        /// Throws ArgumentException if the template is null or has a different solution name.
        /// Version dates are compared to the whole second: the same second returns with no change,
        /// and any other date, earlier or later, runs the upgrade processor.
        /// </summary>
        public void Upgrade(Solution differentVersionTemplate, Mapping mapping = null)
        {
            this.ThrowIfNotExistingInstalledSolution();

            this.PreparePlainConnections();

            if (differentVersionTemplate == null || this.SolutionEntity.Name != differentVersionTemplate.Name)
            {
                throw new ArgumentException();
            }

            var differentVersionTemplateVersionDate = differentVersionTemplate.VersionDate;
            // Subtracting Ticks % TicksPerSecond drops the sub-second part, so 10:15:30.4567 and
            // 10:15:30.0000 both become 10:15:30 and compare equal.
            var solutionTemplateVersionDateNoTicks = DateTime.SpecifyKind(differentVersionTemplateVersionDate.AddTicks(-(differentVersionTemplateVersionDate.Ticks % TimeSpan.TicksPerSecond)), DateTimeKind.Utc);

            var entityVersionDate = this.SolutionEntity.VersionDate;
            var solutionEntityVersionDateNoTicks = DateTime.SpecifyKind(entityVersionDate.AddTicks(-(entityVersionDate.Ticks % TimeSpan.TicksPerSecond)), DateTimeKind.Utc);

            if (solutionEntityVersionDateNoTicks == solutionTemplateVersionDateNoTicks)
            {
                // Solution entity is the same version of Solution template
                return;
            }

            var upgradeProcessor = new SolutionUpgradeProcessor(this.SolutionEntity, differentVersionTemplate, this.MasterContext, this.CustomPeriodTypeContext, this.MasterEntities, this.PostSyncActionSolutionService, this.SyncEntities, this.SolutionContext, this.DatabaseBuildFlagManager, this.SyncItemDatabaseObjectRepository, this.Favourites, mapping);
            upgradeProcessor.Process();
        }

        private void Destroy()
        {
            this.SolutionEntity = null;
            this.Template = null;
        }

        /// <summary>
        /// Opens each connection only when its state is Closed; an already open one is left as is,
        /// and nothing here closes them again.
        /// </summary>
        private void PreparePlainConnections()
        {
            if (this.MasterContext.MasterSqlConnection.State == System.Data.ConnectionState.Closed)
            {
                this.MasterContext.MasterSqlConnection.Open();
            }

            if (this.MasterContext.SyncSqlConnection.State == System.Data.ConnectionState.Closed)
            {
                this.MasterContext.SyncSqlConnection.Open();
            }
        }

        /// <summary>
        /// Guards Delete and Upgrade, which need a stored solution, whether it came from the
        /// constructor or from CreateFromTemplate.
        /// </summary>
        private void ThrowIfNotExistingInstalledSolution()
        {
            if (this.SolutionEntity == null)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
