/*
 * Installs a solution template into the master and sync stores inside transactions on both. It
 * creates and saves the solution entity, then links sync sources, applies sync views and creates
 * databases, dashboards, favourites, integrations, connectors and period types. Along the way it
 * records name and ID maps so that later items point at the newly created entities. Databases come
 * before dashboards and favourites, and all dashboards are created before any widget links are
 * rewritten.
 */
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Entities;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;
using System;
using System.Linq;

namespace Dorlavex.Master.Models.Solutions
{
    internal class SolutionInstallProcessor : SolutionProcessor
    {
        public SolutionInstallProcessor(Solution templateToInstall, MasterContext masterContext, IDatabaseBuildFlagManager databaseBuildFlagManager, ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, ISyncEntities syncEntities, IMasterEntities masterEntities, IPostSyncActionSolutionService postSyncActionSolutionService, Dorlavex.QueryModels.Mapping mapping = null)
            : base(templateToInstall, masterContext, postSyncActionSolutionService, mapping)
        {
            this.DatabaseBuildFlagManager = databaseBuildFlagManager;
            this.SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            this.SyncEntities = syncEntities;
            this.MasterEntities = masterEntities;
        }

        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private ISyncEntities SyncEntities { get; }
        private IMasterEntities MasterEntities { get; }
        public EFSolution ResultantSolutionEntity { get; private set; }

        public override void Process()
        {
            // This timestamp becomes the solution's InstallDate.
            StartTimestamp = DateTime.UtcNow;

            // The connection-level transactions start before the EF transactions and are finished
            // only after both commits.
            MasterContext.BeginMasterSqlConnectionTransaction();
            MasterContext.StartSyncSqlConnectionTransaction();

            using(var syncTransaction = SyncEntities.Database.BeginTransaction())
            using(var masterTransaction = MasterEntities.Database.BeginTransaction())
            {
                EFSolution solutionEntity = new EFSolution
                {
                    Name = Template.Name.Trim(),
                    Description = Template.Description,
                    Owner = MasterContext.UserEntity,
                    InstallDate = StartTimestamp,
                    VersionDate = Template.VersionDate,
                    Linked = true
                };
                MasterEntities.EFSolutions.Add(solutionEntity);
                // Saving at this point gives the solution a row inside the transaction before
                // anything is linked to it.
                MasterEntities.SaveChanges();

                // When the template lists full sync sources, their type and notes are used;
                // otherwise only names are available, so each gets type "Standard" and empty
                // notes.
                var templateSyncSources = Template.GetAllSyncSources();
                if(templateSyncSources.Count > 0)
                {
                    foreach(SyncSource source in templateSyncSources)
                    {
                        CreateAndLinkSourceIfNotExist(solutionEntity, source.Name, source.Type, source.Notes);
                    }
                }
                else if(templateSyncSources.Count <= 0)
                {
                    foreach(string sourceName in Template.GetAllSyncSourceNames())
                    {
                        CreateAndLinkSourceIfNotExist(solutionEntity, sourceName, "Standard", "");
                    }
                }

                foreach(SyncView syncView in Template.SyncViews)
                {
                    syncView.Apply(DatabaseBuildFlagManager, SyncEntities, SyncItemDatabaseObjectRepository);
                }

                foreach(Database database in Template.Databases)
                {
                    CreateSolutionDatabase(solutionEntity, database);
                    // Records the template name against the actual display name, which may carry a
                    // " (n)" suffix, so that query XML can later be remapped.
                    Mapping.Databases.Add(new Dorlavex.QueryModels.Mapping.DatabaseMapping { FromName = database.Name, ToName = database.ResultantDatabaseEntity.DisplayName });

                    foreach(DefinedPeriod definedPeriod in database.DefinedPeriods)
                    {
                        // Dictionary.Add throws if two template periods share an ID.
                        OriginalToActualDefinedPeriodIDs.Add(definedPeriod.ID, definedPeriod.ResultantDefinedPeriodEntity.ID);
                    }
                }

                foreach(Dashboard dashboard in Template.Dashboards)
                {
                    CreateSolutionDashboard(solutionEntity, dashboard);
                    OriginalToActualDashboardIDs.Add(dashboard.ID, dashboard.ResultantDashboardEntity.ID);
                }

                // Widget links are rewritten in a second pass, so a link can target any dashboard
                // in the template, including one created later in the first loop.
                foreach(Dashboard dashboard in Template.Dashboards)
                {
                    foreach(Dorlavex.Master.Entities.Line line in dashboard.ResultantDashboardEntity.Lines)
                    {
                        foreach(Dorlavex.Master.Entities.Widget widget in line.Widgets)
                        {
                            widget.Xml = UpdateLinkToDashboard(widget.Xml, OriginalToActualDashboardIDs);
                        }
                    }
                }

                // Favourites come after the databases because they rely on Mapping and
                // OriginalToActualDefinedPeriodIDs.
                foreach(Favourite favourite in Template.Favourites)
                {
                    CreateSolutionFavourite(solutionEntity, favourite);
                }

                foreach(Integration integration in Template.Integrations)
                {
                    CreateSolutionIntegration(solutionEntity, integration);
                }

                foreach(SolutionConnector source in Template.Connectors)
                {
                    CreateSolutionConnector(solutionEntity, source);
                }

                foreach(CustomPeriodType periodType in Template.CustomPeriodTypes)
                {
                    CreateSolutionPeriodType(solutionEntity, periodType);
                }

                CreateOrUpdateNonTrackedItems();

                // Stores the database name mapping on the solution, or null when there is no
                // Mapping.
                solutionEntity.MappingJson = Mapping?.ToJson();

                // Master changes are saved before sync changes, and master is committed first.
                // Leaving the using blocks without Commit discards both EF transactions.
                MasterEntities.SaveChanges();
                SyncEntities.SaveChanges();
                masterTransaction.Commit();
                syncTransaction.Commit();

                MasterContext.FinishSyncSqlConnectionTransaction();
                MasterContext.EndMasterSqlConnectionTransaction();

                // Set only after both commits succeed.
                ResultantSolutionEntity = solutionEntity;
            }
        }
    }
}
