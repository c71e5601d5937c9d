using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Solutions.Installation;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.QueryModels;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models.Solutions
{
    /// <summary>
    /// Applies a newer template to an installed solution. Each item kind is matched by signature,
    /// then by name, and is then updated or created. Installed items that match neither are
    /// removed.
    /// </summary>
    internal class SolutionUpgradeProcessor : SolutionProcessor
    {
        /// <summary>
        /// The installed solution being upgraded. Its name, owner, install and version dates are
        /// overwritten from the template.
        /// </summary>
        private EFSolution SolutionEntity;

        public SolutionUpgradeProcessor(EFSolution solution,
            Solution upgradeTemplate,
            MasterContext masterContext,
            ICustomPeriodTypeContext customPeriodTypeContext,
            IMasterEntities masterEntities,
            IPostSyncActionSolutionService postSyncActionSolutionService,
            ISyncEntities syncEntities,
            IInternalSolutionContext solutionContext,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            IInternalFavouriteContext favourites,
            Mapping mapping = null) : base(upgradeTemplate, masterContext, postSyncActionSolutionService, mapping)
        {
            CustomPeriodTypeContext = customPeriodTypeContext;
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            MasterEntities = masterEntities;
            SyncEntities = syncEntities;
            SolutionContext = solutionContext;
            SolutionEntity = solution;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            Favourites = favourites;
        }

        private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }

        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }

        private IMasterEntities MasterEntities { get; }

        private ISyncEntities SyncEntities { get; }

        private IInternalSolutionContext SolutionContext { get; }

        private IInternalFavouriteContext Favourites { get; }

        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }

        /// <summary>
        /// Runs the whole upgrade inside both the sync and master transactions. An exception before
        /// the commits leaves both databases unchanged, because the using blocks dispose the
        /// transactions uncommitted.
        /// </summary>
        public override void Process()
        {
            StartTimestamp = DateTime.UtcNow;
            // Both the connection-level transactions and the Entity Framework transactions are
            // opened here. They are closed in reverse order at the end, so the open and close
            // calls must stay paired.
            MasterContext.BeginMasterSqlConnectionTransaction();

            MasterContext.StartSyncSqlConnectionTransaction();
            using (var syncDbTransaction = SyncEntities.Database.BeginTransaction())
            using (var masterDbTransaction = MasterEntities.Database.BeginTransaction())
            {
                // Update solution with the info from template
                SolutionEntity.Name = Template.Name;
                SolutionEntity.Description = Template.Description;
                SolutionEntity.Owner = MasterContext.UserEntity;
                SolutionEntity.InstallDate = StartTimestamp;
                SolutionEntity.VersionDate = Template.VersionDate;

                // Sources come first because sync views are matched by their source name.
                // Databases come before dashboards and favourites because those read
                // OriginalToActualDefinedPeriodIDs, which UpdateDatabases fills.
                UpdateSyncSources();
                UpdateSyncViews();
                UpdateDatabases();
                // Saving here gives newly created databases and defined periods their IDs before
                // dashboards and favourites reference them.
                MasterEntities.SaveChanges();
                UpdateDashboards();
                UpdateFavourites();
                UpdateIntegrations();
                UpdateConnectors();
                UpdatePeriodTypes();

                // Call this last as it depends on all other objects in the solution being updated
                CreateOrUpdateNonTrackedItems();

                // These are commited at the end after all other operations are successful as they
                // depend on all other object upgrades being successful in order to be created.
                SolutionEntity.MappingJson = Mapping?.ToJson();

                // Master changes are saved and committed before sync changes. If the sync commit
                // fails after the master commit, the master side stays committed.
                MasterEntities.SaveChanges();
                SyncEntities.SaveChanges();

                masterDbTransaction.Commit();
                syncDbTransaction.Commit();

                MasterContext.FinishSyncSqlConnectionTransaction();
                MasterContext.EndMasterSqlConnectionTransaction();
            }
        }

        
        /// <summary>
        /// Updates or creates each template dashboard and records its old-to-new ID. Widget links
        /// are rewritten only after every dashboard exists, so a link can point to a dashboard that
        /// appears later in the template.
        /// </summary>
        private void UpdateDashboards()
        {
            foreach (var templateDashboard in Template.Dashboards)
            {
                // Plain FirstOrDefault is used for matching. If two installed dashboards share a
                // signature or name, only the first is updated.
                var dashboardEntity = SolutionEntity.Dashboards.FirstOrDefault(d => d.SolutionItemIdentifier == templateDashboard.HashedSourceSignature) // Try find by identifier
                    ?? SolutionEntity.Dashboards.FirstOrDefault(d => d.Name == templateDashboard.Name); // Fallback to name in case an update for the solution was generated before signing was added

                if (dashboardEntity == null)
                {
                    CreateSolutionDashboard(SolutionEntity, templateDashboard);
                }
                else
                {
                    templateDashboard.Apply(dashboardEntity, MasterContext, StartTimestamp, Mapping, OriginalToActualDefinedPeriodIDs);
                    dashboardEntity.SolutionItemIdentifier = templateDashboard.HashedSourceSignature;
                }

                // Add throws on a duplicate key. Two template dashboards with the same ID would
                // abort the whole upgrade.
                OriginalToActualDashboardIDs.Add(templateDashboard.ID, templateDashboard.ResultantDashboardEntity.ID);
            }

            foreach (var dashboard in Template.Dashboards)
            {
                foreach (var line in dashboard.ResultantDashboardEntity.Lines)
                {
                    foreach (var widget in line.Widgets)
                    {
                        // Ensure widget links to correct dashboards.
                        widget.Xml = UpdateLinkToDashboard(widget.Xml, OriginalToActualDashboardIDs);
                    }
                }
            }

            // Remove dashboards
            var dashboardsToDelete = SolutionEntity.Dashboards.Where(d => 
                !Template.Dashboards.Select(td => td.HashedSourceSignature).Contains(d.SolutionItemIdentifier) // Try to remove by identifier
                && !Template.Dashboards.Select(td => td.Name).Contains(d.Name)) // Fallback to name in case an update for the solution was generated before signing was added

                .ToList();

             // A dashboard is kept if either its signature or its name still appears in the
             // template. Renaming an unsigned dashboard in the template therefore deletes the old
             // one and creates a new one.
             foreach (var dashboard in dashboardsToDelete)
             {
                 MasterContext.InternalDashboards.DeleteForSolution(dashboard, false);
             }
        }

        /// <summary>
        /// Updates or creates each template database. It records the name mapping and the
        /// defined-period ID mapping that later query rewriting depends on.
        /// </summary>
        private void UpdateDatabases()
        {
            foreach (var templateDatabase in Template.Databases)
            {
                var databaseEntity = SolutionEntity.Databases.FirstOrDefault(d => d.SolutionItemIdentifier == templateDatabase.HashedSourceSignature) // Try find by identifier
                    ?? SolutionEntity.Databases.FirstOrDefault(d => d.DisplayName == templateDatabase.Name); // Fallback to name in case an update for the solution was generated before signing was added

                if (databaseEntity == null)
                {
                    CreateSolutionDatabase(SolutionEntity, templateDatabase);
                }
                else
                {
                    templateDatabase.Apply(databaseEntity, MasterContext, StartTimestamp, SolutionEntity.Name);
                    databaseEntity.SolutionItemIdentifier = templateDatabase.HashedSourceSignature;
                }

                // The ToName comes from the resulting entity, so it reflects any rename made
                // during create or apply. For example, FromName "Sales" could map to a different
                // display name.
                Mapping.Databases.Add(new Mapping.DatabaseMapping { FromName = templateDatabase.Name, ToName = templateDatabase.ResultantDatabaseEntity.DisplayName });

                foreach (var definedPeriod in templateDatabase.DefinedPeriods)
                {
                    // Get the entity for the defined period
                    OriginalToActualDefinedPeriodIDs.Add(definedPeriod.ID, definedPeriod.ResultantDefinedPeriodEntity.ID);
                }
            }

            // Remove databases
            var databasesToDelete = SolutionEntity.Databases.Where(d => 
                !Template.Databases.Select(td => td.HashedSourceSignature).Contains(d.SolutionItemIdentifier) // Try to remove by identifier
                && !Template.Databases.Select(td => td.Name).Contains(d.DisplayName)) // Fallback to name in case an update for the solution was generated before signing was added
                .ToList();

            foreach (var database in databasesToDelete)
            {
                MasterContext.DatabaseRepository.Delete(database);
            }
        }

        /// <summary>
        /// Updates, creates or deletes favourites. It uses the same signature-then-name matching as
        /// dashboards, and defined-period IDs are remapped through the map built by
        /// UpdateDatabases.
        /// </summary>
        private void UpdateFavourites()
        {
            foreach (var templateFavourite in Template.Favourites)
            {
                var favouriteEntity =
                    SolutionEntity.Favourites.FirstOrDefault(f => f.SolutionItemIdentifier == templateFavourite.HashedSourceSignature) // Try find by identifier
                    ?? SolutionEntity.Favourites.FirstOrDefault(f => f.Name == templateFavourite.Name); // Fallback to name in case an update for the solution was generated before signing was added

                if (favouriteEntity == null)
                {
                    CreateSolutionFavourite(SolutionEntity, templateFavourite);
                }
                else
                {
                    templateFavourite.Apply(favouriteEntity, MasterContext, Mapping, OriginalToActualDefinedPeriodIDs);
                    favouriteEntity.SolutionItemIdentifier = templateFavourite.HashedSourceSignature;
                }
            }

            // Remove favourites
            var favoritesToDelete = SolutionEntity.Favourites.Where(f => 
                !Template.Favourites.Select(tf => tf.HashedSourceSignature).Contains(f.SolutionItemIdentifier) // Try to remove by identifier
                && !Template.Favourites.Select(tf => tf.Name).Contains(f.Name)) // Fallback to name in case an update for the solution was generated before signing was added
                .ToList();

            foreach (var favourite in favoritesToDelete)
            {
                Favourites.Delete(favourite, false);
            }
        }

        /// <summary>
        /// Template integrations are matched against the solution's Exports collection. They are
        /// removed through CustomActions.
        /// </summary>
        private void UpdateIntegrations()
        {
            foreach (var templateIntegration in Template.Integrations)
            {
                var integrationEntity =
                    SolutionEntity.Exports.FirstOrDefault(e => e.SolutionItemIdentifier == templateIntegration.HashedSourceSignature) // Try find by identifier
                    ?? SolutionEntity.Exports.FirstOrDefault(e => e.Name == templateIntegration.Name); // Fallback to name in case an update for the solution was generated before signing was added

                if (integrationEntity == null)
                {
                    CreateSolutionIntegration(SolutionEntity, templateIntegration);
                }
                else
                {
                    templateIntegration.Apply(integrationEntity, MasterContext, Mapping);
                    integrationEntity.SolutionItemIdentifier = templateIntegration.HashedSourceSignature;
                }
            }

            // Remove integrations
            var integrationsToDelete = SolutionEntity.Exports.Where(e => 
                !Template.Integrations.Select(te => te.HashedSourceSignature).Contains(e.SolutionItemIdentifier) // Try to remove by identifier
                && !Template.Integrations.Select(te => te.Name).Contains(e.Name)) // Fallback to name in case an update for the solution was generated before signing was added
                .ToList();

            foreach (var integration in integrationsToDelete)
            {
                MasterContext.CustomActions.Delete(integration);
            }
        }

        /// <summary>
        /// Existing connectors get a new version chained to their highest-numbered version, rather
        /// than being edited in place. Connectors removed from the template are deleted by ID.
        /// </summary>
        private void UpdateConnectors()
        {
            var connectorRepository = new ConnectorRepository(MasterEntities);
            foreach (var templateConnector in Template.Connectors)
            {
                var connectorEntity =
                    SolutionEntity.DorlavexConnects.FirstOrDefault(c => c.SolutionItemIdentifier == templateConnector.HashedSourceSignature) // Try find by identifier
                    ?? SolutionEntity.DorlavexConnects.FirstOrDefault(c => c.Name == templateConnector.Connector.Name); // Fallback to name in case an update for the solution was generated before signing was added

                if (connectorEntity == null)
                {
                    CreateSolutionConnector(SolutionEntity, templateConnector);
                }
                else
                {
                    // First throws if an existing connector has no versions, which aborts the
                    // upgrade.
                    var latestVersion = connectorEntity.DorlavexConnectVersions.OrderByDescending(version => version.Version).First();
                    var connectorVersion = templateConnector.GenerateVersionModel(connectorEntity.ID, MasterContext.UserEntity);
                    connectorVersion.PreviousVersionID = latestVersion.ID;
                    try
                    {
                        MasterContext.DorlavexConnectVersionContext.CreateBasedOnVersion(connectorVersion);
                        // The signature is stored only when a new version was created. On
                        // NotModifiedException it stays at its old value, which may be empty for a
                        // connector matched by name.
                        connectorEntity.SolutionItemIdentifier = templateConnector.HashedSourceSignature;
                    }
                    catch (NotModifiedException)
                    {
                        // ignored as this will be thrown if there have been no changes to the version being created
                    }

                    // Parameters are synced even when the version was unchanged, because they are
                    // stored apart from the version.
                    UpdateConnectorParameters(connectorRepository, ConnectorId.From(connectorEntity.ID), templateConnector.Parameters);
                }
            }

            // Remove Connectors
            var connectorsToRemove = SolutionEntity.DorlavexConnects
                .Where(e => !Template.Connectors.Select(tc => tc.HashedSourceSignature).Contains(e.SolutionItemIdentifier) // Try to remove by identifier
                            && !Template.Connectors.Select(tc => tc.Connector.Name).Contains(e.Name)) // Fallback to name in case an update for the solution was generated before signing was added
                .ToList();

            foreach (var connector in connectorsToRemove)
            {
                MasterContext.DorlavexConnectContext.Delete(connector.ID);
            }
        }

        /// <summary>
        /// Replaces a connector's parameters with exactly the template's set. If the connector
        /// cannot be loaded for editing, nothing changes and no error is raised.
        /// </summary>
        private void UpdateConnectorParameters(ConnectorRepository connectorRepository, ConnectorId matchingConnectorEntityId, ICollection<ConnectorParameter> templateParameters)
        {
            var matchingConnectorForEditing = connectorRepository.GetForEditing(matchingConnectorEntityId);
            if (matchingConnectorForEditing.IsSuccess)
            {
                // Clearing first ensures parameters missing from the template are dropped, instead
                // of lingering alongside the updated ones.
                matchingConnectorForEditing.Value.Parameters.Clear();
                foreach (var templateParameter in templateParameters)
                {
                    matchingConnectorForEditing.Value.Parameters.AddOrUpdate(templateParameter);
                }
                connectorRepository.Save(matchingConnectorForEditing.Value);
            }
        }

        /// <summary>
        /// Custom period types are matched by name only. A snapshot is taken first so types created
        /// during this loop are not considered for removal.
        /// </summary>
        private void UpdatePeriodTypes()
        {
            var existingPeriodTypes = SolutionEntity.CustomPeriodTypes.ToList();
            foreach (var customPeriodTypeTemplate in Template.CustomPeriodTypes)
            {
                var periodTypeEntity = existingPeriodTypes.FirstOrDefault(p => p.Name == customPeriodTypeTemplate.Name);
                if (periodTypeEntity == null)
                {
                    CreateSolutionPeriodType(SolutionEntity, customPeriodTypeTemplate);
                }
                else
                {
                    customPeriodTypeTemplate.Apply(periodTypeEntity, MasterContext);
                }
            }

            var periodTypesToRemove = existingPeriodTypes.Where(p => !Template.CustomPeriodTypes.Select(tp => tp.Name).Contains(p.Name)).ToList();
            foreach (var periodTypeToRemove in periodTypesToRemove)
            {
                // Period types can be shared across solutions. The type is deleted only when this
                // solution is its sole owner; otherwise only the link is removed.
                if (periodTypeToRemove.Solutions.Count() == 1)
                {
                    CustomPeriodTypeContext.RemoveById(periodTypeToRemove.ID);
                }
                else
                {
                    periodTypeToRemove.Solutions.Remove(SolutionEntity);
                }
            }
        }

        /// <summary>
        /// Prefers typed source definitions. When there are none, it falls back to bare names and
        /// links each as a Standard source with empty notes.
        /// </summary>
        private void UpdateSyncSources()
        {
            var sources = Template.GetAllSyncSources();
            if (sources.Count > 0)
            {
                foreach (var syncSource in sources)
                {
                    CreateAndLinkSourceIfNotExist(SolutionEntity, syncSource.Name, syncSource.Type, syncSource.Notes);
                }
            }
            else
            {
                foreach (var syncSourceName in Template.GetAllSyncSourceNames())
                {
                    CreateAndLinkSourceIfNotExist(SolutionEntity, syncSourceName, nameof(SourceType.Standard), "");
                }
            }

            var syncSourceNames = sources.Any() ? sources.Select(s => s.Name).ToList() : Template.GetAllSyncSourceNames();
            // Remove sync sources that are no longer being used
            if (syncSourceNames.Any())
            {
                var sourcesToRemove = SolutionContext.GetLinkedSourcesForSolution(SolutionEntity)
                    .Where(s => !syncSourceNames.Contains(s.Name))
                    .ToList();

                foreach (var syncSource in sourcesToRemove)
                {
                    SolutionContext.UnlinkSourceFromSolution(syncSource, SolutionEntity);
                }
            }
        }

        /// <summary>
        /// Creates missing sync views, matched by item name plus source name. A matching item that
        /// is not a view is left untouched, and views dropped from the template are not removed.
        /// </summary>
        private void UpdateSyncViews()
        {
            foreach (var templateSyncView in Template.SyncViews)
            {
                var viewItem = SyncEntities.EFItems
                    .FirstOrDefault(item => item.Name == templateSyncView.Name && item.Source.Name == templateSyncView.SyncSource.Name);

                if (viewItem == null)
                {
                    templateSyncView.Apply(DatabaseBuildFlagManager, SyncEntities, SyncItemDatabaseObjectRepository);
                }
                // an existing item is only updated if it is a view
                else if (viewItem.IsView)
                {
                    templateSyncView.Apply(viewItem, SyncItemDatabaseObjectRepository, DatabaseBuildFlagManager);
                }
            }
        }
    }
}
