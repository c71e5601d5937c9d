/*
 * Loads and saves connectors through one Entity Framework context, with two separate paths. The
 * editing path has GetForEditing turn a connector row and its parameter rows into a
 * ConnectorForEditing. Save writes it back through ConnectorMap.UpdateDTO, and
 * UpsertParameterValue chains the two to set a single parameter. The configuration path builds a
 * ConnectorForConfiguration from a connector and its highest-numbered version; its Save writes the
 * connector row and adds a new version row only when the versioned settings have changed. The
 * summary queries join each connector with the finish time of its latest finished run. All DbSets
 * come from the same context, so each SaveChanges flushes every pending change made through any of
 * them.
 */
using Dorlavex.Master.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.Connectors.Configuration;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.SharedModels;
using Shared.Models;
using Shared.Validation;
using System.Data.Entity;
using EFConnectorVersion = Dorlavex.Master.Entities.EFDorlavexConnectVersion;
using System.Linq.Expressions;
using Shared.EF.Context;

namespace Dorlavex.Master.Connectors
{
    /// <summary>
    /// A repository for saving and retrieving Connectors from the database.
    /// </summary>
    public partial class ConnectorRepository : IConnectorRepository
    {
        /// <summary>
        /// Kept only to call SaveChanges; the sets below are taken from the same object, so changes
        /// to any of them are written together.
        /// </summary>
        private readonly IDbContext _dbContext;
        private readonly DbSet<EFDorlavexConnect> _connectorEntities;
        private readonly DbSet<EFConnectorParameter> _parameterEntities;
        private readonly DbSet<EFDorlavexConnectRun> _connectorRuns;
        private readonly DbSet<EFConnectorVersion> _connectorVersions;
        private readonly DbSet<EFUser> _users;

        /// <summary>
        /// Register the context to allow use within the repository
        /// </summary>
        /// <param name="masterEntities"></param>
        public ConnectorRepository(IMasterEntities masterEntities)
        {
            _dbContext = masterEntities;
            _connectorEntities = masterEntities.EFDorlavexConnects;
            _parameterEntities = masterEntities.EFConnectorParameters;
            _connectorRuns = masterEntities.EFDorlavexConnectRuns;
            _connectorVersions = masterEntities.EFDorlavexConnectVersions;
            _users = masterEntities.EFUsers;
        }

        /// <summary>
        /// SingleOrDefault gives null when no row has this ID and throws if more than one does.
        /// </summary>
        private EFDorlavexConnect? Get(int id) => _connectorEntities.Where(c => c.ID == id).SingleOrDefault();

        public Result<ConnectorForEditing> GetForEditing(ConnectorId id)
        {
            var entity = Get(id.Value);
            if (entity == null)
            {
                return Result.Failure<ConnectorForEditing>(
                    $"The Connector with ID {id} could not be found.");
            }

            // The projection is lazy, so the user IDs are read from the entity's Users collection
            // only when something enumerates them.
            var connectorUsers = entity.Users.Select(user => (UserId)user.ID);

            // The parameter rows are ordered by Sequence before being added; if adding one throws,
            // the failure message is returned instead of a ConnectorForEditing.
            return entity.ConnectorParameters.ToModel()
                .Map(parameters => new ConnectorForEditing(id, parameters, connectorUsers));
        }

        public Result Save(ConnectorForEditing connector)
        {
            // UpdateDTO writes into this tracked entity, so SaveChanges below persists those
            // edits.
            var entity = Get(connector.ID.Value);
            // Each Tap runs only on success. A failed mapping therefore removes nothing and saves
            // nothing, and the deleted parameter rows are removed before the single SaveChanges so
            // they go out in the same save.
            return ConnectorMap.UpdateDTO(connector, entity, _users, out var deletedParameters)
                .Tap(() => _parameterEntities.RemoveRange(deletedParameters))
                .Tap(() => _dbContext.SaveChanges());
        }

        public Result UpsertParameterValue(ConnectorId id, ConnectorParameterName name, string value)
        {
            // A missing connector ends here with the lookup's own failure message.
            var r = GetForEditing(id);
            if (r.IsFailure)
            {
                return r;
            }

            var connector = r.Value;
            // A name not found in the collection gives null, so a new parameter carrying only that
            // name is created. For example, upserting "Timeout" on a connector without it adds
            // that parameter instead of failing.
            var updateParameter = connector.Parameters[name] ?? new ConnectorParameter(name);
            updateParameter.Value = value;

            // The first MapError flattens the validation message collection into one string, so
            // the chain can Bind straight into Save.
            return connector.UpdateParameter(updateParameter)
                .MapError(messageCollection => messageCollection.ToString())
                .Bind(Save)
                .MapError(messageCollection => messageCollection.ToString());
        }

        public IQueryable<ConnectorSummaryDto> GetAll()
        {
            // This yields one row per connector, including connectors with no finished run, so the
            // inner join keeps every connector exactly once, with a null LastSuccessfulRun where
            // none has finished.
            var lastSuccessfulConnectorRuns = GetLastSuccessfulConnectorRuns(_connectorEntities);

            return _connectorEntities
                .Join(
                    lastSuccessfulConnectorRuns,
                    connector => connector.ID,
                    lastSuccessfulConnectorRun => lastSuccessfulConnectorRun.ConnectorId,
                    (connector, lastSuccessfulConnectorRun) => new ConnectorSummaryDto
                    {
                        ID = connector.ID,
                        Name = connector.Name,
                        Description = connector.Description,
                        NextRun = connector.NextRun,
                        LastSuccessfulRun = lastSuccessfulConnectorRun.JobFinished,
                        RawSchedule = connector.Schedule,
                        SolutionID = connector.SolutionID
                    });
        }

        public IQueryable<ConnectorSummaryDto> GetAllForUser(int userId)
        {
            // Find looks up the user by primary key; the user's DorlavexConnects navigation then
            // supplies the connector IDs this user can see.
            var user = _users.Find(userId);
            var userConnectorIds = user.DorlavexConnects.Select(connector => connector.ID);

            // Contains over the in-memory ID list becomes an IN condition in the generated SQL.
            var allConnectors = _connectorEntities
                .Where(connector => userConnectorIds.Contains(connector.ID));

            // Runs are computed only for the already filtered connectors.
            var lastSuccessfulConnectorRuns = GetLastSuccessfulConnectorRuns(allConnectors);
            return allConnectors
                .Join(
                    lastSuccessfulConnectorRuns,
                    connector => connector.ID,
                    lastSuccessfulConnectorRun => lastSuccessfulConnectorRun.ConnectorId,
                    (connector, lastSuccessfulConnectorRun) => new ConnectorSummaryDto
                    {
                        ID = connector.ID,
                        Name = connector.Name,
                        Description = connector.Description,
                        NextRun = connector.NextRun,
                        LastSuccessfulRun = lastSuccessfulConnectorRun.JobFinished,
                        RawSchedule = connector.Schedule,
                        SolutionID = connector.SolutionID
                    });
        }

        public Result<ConnectorForConfiguration> GetForConfiguration(ConnectorId id)
        {
            var entity = Get(id.Value);
            if (entity == null)
            {
                return Result.Failure<ConnectorForConfiguration>(
                    $"The Connector with ID {id} could not be found.");
            }

            // The version with the highest Version number is taken as current.
            var latestVersion = GetLatestVersion(entity.ID);
            if (latestVersion == null)
            {
                return Result.Failure<ConnectorForConfiguration>(
                    $"The Connector with ID {id} has no versions.");
            }

            // The entity and version rows are copied into plain models, and
            // ConnectorForConfigurationMap.Create builds the result from them.
            var connector = new Dorlavex.Master.Models.DorlavexConnect
            {
                ID = entity.ID,
                Name = entity.Name,
                Description = entity.Description,
                SolutionID = entity.SolutionID,
                SolutionItemIdentifier = entity.SolutionItemIdentifier,
                Schedule = entity.Schedule,
                NextRun = entity.NextRun,
            };
            var version = new Dorlavex.Master.Models.DorlavexConnectVersion
            {
                ID = latestVersion.ID,
                DorlavexConnectID = latestVersion.DorlavexConnectID,
                Version = latestVersion.Version,
                PreviousVersionID = latestVersion.PreviousVersionID,
                Comment = latestVersion.Comment,
                ModifiedAt = latestVersion.ModifiedAt,
                ModifiedBy = latestVersion.ModifiedBy,
                Channel = latestVersion.Channel,
                Branch = latestVersion.Branch,
                Bundle = latestVersion.Bundle,
                Configuration = latestVersion.Configuration,
                Parameters = latestVersion.Parameters,
            };

            return ConnectorForConfigurationMap.Create(connector, version);
        }

        /// <summary>
        /// One row per connector with the finish time of its latest finished run (null when none has finished).
        /// </summary>
        private IQueryable<ConnectorRun> GetLastSuccessfulConnectorRuns(IQueryable<EFDorlavexConnect> connectors)
        {
            // The status is compared as an int inside the query, matching how run.JobStatus is
            // compared.
            var finished = (int)Dorlavex.Master.Models.DorlavexConnectRunStatus.Finished;

            // Runs link to a connector through their version, so Max takes the latest finish time
            // across finished runs of every version of the connector.
            return connectors.Select(connector => new ConnectorRun
            {
                ConnectorId = connector.ID,
                JobFinished = _connectorRuns
                    .Where(run => run.DorlavexConnectVersion.DorlavexConnectID == connector.ID && run.JobStatus == finished)
                    .Max(run => run.JobFinished)
            });
        }

        /// <summary>
        /// Projection target for the run query; LINQ to Entities needs settable properties for this
        /// kind of projection.
        /// </summary>
        private class ConnectorRun
        {
            public int ConnectorId { get; set; }

#pragma warning disable CS0649
            public int VersionId { get; set; }
#pragma warning restore CS0649

            public DateTimeOffset? JobFinished { get; set; }
        }

        /// <summary>
        /// For example, versions 1, 2 and 3 give version 3; a connector with no versions gives
        /// null.
        /// </summary>
        private EFConnectorVersion GetLatestVersion(int connectorId)
        {
            return _connectorVersions.Where(v => v.DorlavexConnectID == connectorId).OrderByDescending(v => v.Version).FirstOrDefault();
        }

        public Result Save(ConnectorForConfiguration connector, IAuthorisationRequestor modifiedBy)
        {
            // ConnectorId.None marks a connector that has no database row yet.
            var isNewConnector = connector.ID == ConnectorId.None;
            var connectorEntity = isNewConnector ? new EFDorlavexConnect() : Get(connector.ID.Value);

            // The schedule is optional; it becomes its JSON form, or null when absent, so it can
            // be compared with the stored column.
            var newSchedule = connector.Schedule.Map(s => s.ToJson()).GetValueOrDefault(null);

            // The connector row is written only when name, description or schedule differ from
            // what is stored. A new entity starts with empty fields, so a new connector normally
            // passes this check.
            if (connector.Name.Value != connectorEntity.Name || connector.Description.Value != connectorEntity.Description || newSchedule != connectorEntity.Schedule)
            {
                connectorEntity.Name = connector.Name.Value;
                connectorEntity.Description = connector.Description.Value;
                connectorEntity.Schedule = connector.Schedule.Map(s => s.ToJson()).GetValueOrDefault(null);

                if (isNewConnector)
                {
                    _connectorEntities.Add(connectorEntity);
                }

                // Saving here gives a new connector its database-generated ID before any version
                // row refers to it; an exception becomes a failed result carrying its message.
                var result = Result.Try(() => _dbContext.SaveChanges(), ex => ex.Message);
                if (result.IsFailure)
                {
                    return result;
                }

                if (isNewConnector)
                {
                    // The generated ID is copied back onto the connector so the version lookup and
                    // the new version below use it.
                    connector.UpdateID(ConnectorId.From(connectorEntity.ID));
                }
            }

            var latestVersion = GetLatestVersion(connector.ID!.Value);
            var configuration = connector.Configuration.SerialiseAsJSON();

            // Bundle, channel, branch and serialised configuration are compared, but the comment
            // is not, so a changed comment alone never creates a new version.
            if (latestVersion != null && connector.BundleName.Value == latestVersion.Bundle && connector.ChannelName.Value == latestVersion.Channel && connector.BranchName.Value == latestVersion.Branch &&
                configuration == latestVersion.Configuration)
            {
                // no configuration changes, keep current version
                connector.UpdateVersionID(Dorlavex.ETL.Connectors.ConnectorVersionId.From(latestVersion.ID));
                return Result.Success();
            }

            // Versions form a chain. If the latest is version 4, this row becomes version 5 and
            // points back to version 4; with no earlier version it becomes 1 with no previous ID.
            var version = new EFConnectorVersion
            {
                DorlavexConnectID = connector.ID!.Value,
                PreviousVersionID = latestVersion?.ID,
                Version = (latestVersion?.Version ?? 0) + 1,
                Comment = connector.Comment.Map(c => c.Value).GetValueOrDefault(null),
                Bundle = connector.BundleName.Value,
                Channel = connector.ChannelName.Value,
                Branch = connector.BranchName.Value,
                Configuration = configuration,
                Parameters = "{}",
                ModifiedAt = DateTimeOffset.UtcNow,
                ModifiedBy = modifiedBy.ID,
            };

            _connectorVersions.Add(version);

            // After this save the new row's generated ID is available on the version entity and is
            // passed back to the connector.
            var saveResult = Result.Try(() => _dbContext.SaveChanges(), ex => ex.Message);
            if (saveResult.IsFailure)
            {
                return saveResult;
            }

            connector.UpdateVersionID(Dorlavex.ETL.Connectors.ConnectorVersionId.From(version.ID));

            return Result.Success();
        }
    }
}
