/*
 * Provides shared groundwork for writing a solution template into the master and sync stores;
 * subclasses supply Process and call these helpers. Each helper applies one template item through
 * that item's own Apply method, then ties the resulting entity to the solution entity and stamps
 * it with the item's hashed source signature. OriginalToActualDefinedPeriodIDs is handed to
 * dashboards and favourites, and a dashboard ID map is used to rewrite LinkToDashboard attributes
 * in report XML. The contents of these maps at call time therefore decide how IDs are translated.
 * Some helpers save at once because later steps need generated IDs, while others save nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using CSharpFunctionalExtensions;
using Shared.EF.Context;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Constants;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Sync.Entities;
using Dorlavex.QueryModels;
using NLog;
using Shared.Extensions;

using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Edit;
using System.Web;

namespace Dorlavex.Master.Models.Solutions
{
    // Dorlavex.Master.Models holds model types of these names; this file works on the entities.
    using ProfileSetting = Dorlavex.Master.Entities.ProfileSetting;

    // ReSharper disable once ClassNeverInstantiated.Global
    internal abstract class SolutionProcessor
    {
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected MasterContext MasterContext;
        protected DateTime StartTimestamp;
        protected Solution Template;
        protected Dictionary<int, int> OriginalToActualDashboardIDs = new Dictionary<int, int>();
        protected Dictionary<int, int> OriginalToActualDefinedPeriodIDs = new Dictionary<int, int>();

        private IPostSyncActionSolutionService PostSyncActionSolutionService { get; set; }
        protected Mapping Mapping { get; set; }

        public abstract void Process();

        protected SolutionProcessor(Solution template, MasterContext master, IPostSyncActionSolutionService postSyncActionSolutionService, Mapping mapping = null)
        {
            Template = template;
            MasterContext = master;
            PostSyncActionSolutionService = postSyncActionSolutionService;
            // A null mapping is replaced with an empty Mapping so the item Apply methods always
            // receive one.
            Mapping = mapping ?? new Mapping();
        }

        protected void CreateAndLinkSourceIfNotExist(EFSolution solutionEntity, string dataSourceName, string type = "Standard", string notes = "")
        {
            // Sources are matched by exact name here, unlike the case-insensitive lookup used for
            // sync scripts.
            var dataSourceEntity = MasterContext.SyncEntities.EFSources.FirstOrDefault(s => s.Name == dataSourceName);
            if (dataSourceEntity == null)
            {
                dataSourceEntity = new EFSource
                {
                    Name = dataSourceName,
                    Type = type,
                    Notes = notes
                };
                MasterContext.SyncEntities.EFSources.Add(dataSourceEntity);
                // The save happens at once so the new source has an ID before the link below
                // refers to it by SourceID.
                MasterContext.SyncEntities.SaveChanges();
            }
            // The link is added only when the solution is not already linked to the source, and it
            // is left unsaved here.
            if (!MasterContext.Sources.GetLinkedSolutionsForSource(dataSourceEntity).Any(s => s.ID == solutionEntity.ID))
            {
                MasterContext.MasterEntities.EFSolutionSources.Add(new EFSolutionSource
                {
                    Solution = solutionEntity,
                    SourceID = dataSourceEntity.ID
                });
            }
        }


        protected void CreateOrUpdateNonTrackedItems()
        {
            foreach (var profileTemplate in Template.Profiles)
            {
                var profileEntity = MasterContext.MasterEntities.Profiles.SingleOrDefault(mp => mp.Name == profileTemplate.Name);
                if (profileEntity != null)
                {
                    // System profiles are left untouched and their template settings are ignored.
                    // Other existing profiles lose all their settings, which are then rebuilt from
                    // the template.
                    if (!profileEntity.IsSystemProfile)
                    {
                        MasterContext.MasterEntities.ProfileSettings.RemoveRange(profileEntity.ProfileSettings);
                    }
                    else { 
                        continue;
                    }
                }
                else
                {
                    profileEntity = new Entities.Profile {Name = profileTemplate.Name};
                    MasterContext.MasterEntities.Profiles.Add(profileEntity);
                }

                foreach (var profileSetting in profileTemplate.Settings)
                {
                    var profileSettingEntity = new ProfileSetting { Name = profileSetting.Key, Value = profileSetting.Value };
                    // Implemented use reports vary for users from using one database to using multiple databases through report versions.
                    // Dorlavex 2 default profile "Unlimited Explore" has this setting, so it is excluded here until it is released to customers.
                    if (profileSetting.Key != "Mode_StreamPeriodVariance") {
                        profileEntity.ProfileSettings.Add(profileSettingEntity);
                    }
                }
            }

            // Scripts are grouped by source name so each group needs only one source lookup. A
            // group whose source is missing is logged and skipped, and the source is not created.
            foreach (var syncScriptGroup in Template.SyncScripts.GroupBy((ss => ss.SourceName)))
            {
                // The match ignores case, and SingleOrDefault throws if more than one source
                // matches that way.
                var syncSource = MasterContext.SyncEntities.EFSources.SingleOrDefault(s => s.Name.ToLower() == syncScriptGroup.Key.ToLower());
                if (syncSource != null)
                {
                    // Actions are sent in Sequence order. Outside an HTTP request, or when there
                    // is no session, the empty Guid string is passed as the session ID.
                    foreach (var solutionSyncAction in syncScriptGroup.OrderBy(ssg => ssg.Sequence))
                    {
                        PostSyncActionSolutionService.CreateOrUpdate(syncSource.ID, solutionSyncAction.AsCreateOrUpdateRequest(), HttpContext.Current?.Session?.SessionID ?? Guid.Empty.ToString());
                    }
                }
                else
                {
                    Logger.Warn($"Sync source {syncScriptGroup.Key} for post sync actions missing. Skipping post-sync action creation.");
                }
            }

            foreach (var calendarTemplate in Template.Calendars)
            {
                var calendarEntity = MasterContext.MasterEntities.Calendars.SingleOrDefault(mc => mc.Name == calendarTemplate.Name);
                if (calendarEntity != null)
                {
                    // An existing calendar keeps its entity, but its working days are replaced
                    // wholesale by the template's.
                    MasterContext.MasterEntities.WorkingDays.RemoveRange(calendarEntity.WorkingDays);
                }
                else
                {
                    calendarEntity = new Entities.Calendar {Name = calendarTemplate.Name};
                    MasterContext.MasterEntities.Calendars.Add(calendarEntity);
                }

                foreach (var workingDay in calendarTemplate.WorkingDays)
                {
                    var workingDayEntity = new Entities.WorkingDay { Day = workingDay.Key, Value = workingDay.Value };
                    calendarEntity.WorkingDays.Add(workingDayEntity);
                }
            }
        }

        /// <summary>
        /// The dashboard is linked to the solution before the save, so both are stored together.
        /// </summary>
        protected void CreateSolutionDashboard(EFSolution solutionEntity, Dashboard dashboardTemplate)
        {
            // Apply the layout to the new dashboard
            dashboardTemplate.Apply(MasterContext, StartTimestamp, Mapping, OriginalToActualDefinedPeriodIDs);
            dashboardTemplate.ResultantDashboardEntity.Solution = solutionEntity;
            dashboardTemplate.ResultantDashboardEntity.SolutionItemIdentifier = dashboardTemplate.HashedSourceSignature;
            MasterContext.MasterEntities.SaveChanges(); /// Need dashboard id to save query modes
        }

        /// <summary>
        /// The solution's name is passed to the database's Apply. The current user is then granted
        /// access stamped with StartTimestamp, and everything is saved.
        /// </summary>
        protected void CreateSolutionDatabase(EFSolution solutionEntity, Database databaseTemplate)
        {
            databaseTemplate.Apply(MasterContext, StartTimestamp, solutionEntity.Name);
            databaseTemplate.ResultantDatabaseEntity.Solution = solutionEntity;
            databaseTemplate.ResultantDatabaseEntity.SolutionItemIdentifier = databaseTemplate.HashedSourceSignature;
            
            var definedPeriodCount = databaseTemplate.ResultantDatabaseEntity.DefinedPeriods.Count();
            MasterContext.Databases.AddUserAccess(databaseTemplate.ResultantDatabaseEntity, MasterContext.UserEntity, StartTimestamp);
            MasterContext.MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Unlike the dashboard and database helpers, this method saves nothing, so the favourite
        /// is stored only by a later SaveChanges.
        /// </summary>
        protected void CreateSolutionFavourite(EFSolution solutionEntity, Favourite favouriteTemplate)
        {
            favouriteTemplate.Apply(MasterContext, Mapping, OriginalToActualDefinedPeriodIDs);
            favouriteTemplate.ResultantFavouriteEntity.Solution = solutionEntity;
            favouriteTemplate.ResultantFavouriteEntity.SolutionItemIdentifier = favouriteTemplate.HashedSourceSignature;
        }

        /// <summary>
        /// Integration.Apply always creates a new custom action, and as with favourites, nothing is
        /// saved here.
        /// </summary>
        protected void CreateSolutionIntegration(EFSolution solutionEntity, Integration integrationTemplate)
        {
            integrationTemplate.Apply(MasterContext, Mapping);
            integrationTemplate.ResultantIntegrationEntity.Solution = solutionEntity;
            integrationTemplate.ResultantIntegrationEntity.SolutionItemIdentifier = integrationTemplate.HashedSourceSignature;
        }

        /// <summary>
        /// Order matters here. The connector is created first so its ID can go into the version
        /// model, and the version's bundle is allowed before the version is created. The parameters
        /// are written last, through the repository, after the connector is reloaded for editing.
        /// </summary>
        protected void CreateSolutionConnector(EFSolution solutionEntity, SolutionConnector solutionConnectorTemplate) {
            var connectorModel = solutionConnectorTemplate.GenerateConnectorModel(MasterContext, solutionEntity);
            MasterContext.DorlavexConnectContext.Create(connectorModel);

            var connectorVersionModel = solutionConnectorTemplate.GenerateVersionModel(connectorModel.ID, MasterContext.UserEntity);
            AutoEnablePrivateBundle(connectorVersionModel.Bundle);

            // The version must not be marked as valid, because it could be in an unusable state. The Frontend will validate it and update the flag if it works.
            MasterContext.DorlavexConnectVersionContext.Create(connectorVersionModel, false);

            // Update the connector parameters from connector template
            var connectorRepository = new ConnectorRepository(MasterContext.MasterEntities);
            var toUpdate = connectorRepository.GetForEditing(ConnectorId.From(connectorModel.ID));
            toUpdate.Value.UpdateParameters(solutionConnectorTemplate.Parameters);
            connectorRepository.Save(toUpdate.Value);
        }

        private void AutoEnablePrivateBundle(string bundleName) {
            // The list is materialised once so the IsAllowed changes below are made on the same
            // objects the allow list is built from.
            var privateBundles = MasterContext.DorlavexConnectMetadataContext.GetAllPrivateResources().ToList();
            // Names are compared exactly, including case, and every matching bundle is allowed.
            var matchingBundlesFromMaster = privateBundles.Where(privateBundle => string.Equals(privateBundle.Name, bundleName));
            foreach(var privateBundleMatch in matchingBundlesFromMaster) {
                privateBundleMatch.IsAllowed = true;
            }
            // The list sent back holds every allowed bundle, both those already allowed and those
            // just matched, so earlier allowances are kept.
            var privateBundleAllowList = privateBundles.Where(resource => resource.IsAllowed).Select(resource => resource.Name);
            MasterContext.DorlavexConnectMetadataContext.SetPrivateAllowList(privateBundleAllowList);
        }

        protected void CreateSolutionPeriodType(EFSolution solutionEntity, Solutions.CustomPeriodType periodTypeTemplate)
        {
            // Apply reuses a stored period type of the same name, so the solution may be linked to
            // a type that already existed.
            periodTypeTemplate.Apply(MasterContext);
            solutionEntity.CustomPeriodTypes.Add(periodTypeTemplate.ResultantCustomPeriodTypeEntity);
            MasterContext.MasterEntities.SaveChanges();
        }

        protected string UpdateLinkToDashboard(string xml, Dictionary<int, int> originalToActualDashboardIDs)
        {
            // Blank or null XML yields null instead of an empty document.
            if (string.IsNullOrWhiteSpace(xml)) { return null; }
            var reportXML = XDocument.Parse(xml);
            var valElements = reportXML.Descendants().Where(x => x.Attribute("LinkToDashboard") != null);
            foreach (var item in valElements)
            {
                var temp = item.Attribute("LinkToDashboard");
                // A value that is not a number parses to 0, and like any value below 1 it is left
                // unchanged.
                int.TryParse(temp.Value, out int templateId);
                if (templateId > 0)
                {
                    // Example: with the map {12 → 57}, LinkToDashboard="12" becomes "57" and "13"
                    // becomes "0". A link to a dashboard outside the map is therefore cleared
                    // rather than left pointing at a template ID.
                    temp.Value = originalToActualDashboardIDs.ContainsKey(templateId) ? originalToActualDashboardIDs[templateId].ToString() : "0";
                }
            }
            // XDocument.ToString writes the XML without its declaration.
            return reportXML.ToString();
        }

    }
}
