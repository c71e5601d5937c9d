/*
 * Makes two pre-build decisions for a database: which TriggerBuildFlagsEnum flags a new build
 * should carry, and whether the database can be built now, given as a PreBuildStatus.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using System;
using dp = Dorlavex.Master.DataProvenance;

namespace Dorlavex.Master.Contexts.Database {
    public interface IDatabasePreBuildHelper {
        /// <summary>
        /// Inputs are the latest EFVersion, the request type, the initiation time in the super
        /// user's time zone, whether adding build triggers succeeded, and a dependency graph built
        /// from the dp alias's Dependency type.
        /// </summary>
        TriggerBuildFlagsEnum GetNewBuildTriggerFlags(
            EFDatabase database,
            EFVersion latestVersion,
            DatabaseBuildRequestType buildRequestType,
            DateTimeOffset buildInitiationTimeInSuperUserTz,
            bool addingBuildTriggersSucceeded, Graph<dp.Dependency> dbUsesWhat);

        PreBuildStatus GetPreBuildStatus(
            EFDatabase database,
            Dorlavex.Master.Models.Project.Project project,
            BuildRequestMetadata buildRequestMetadata);
    }
}
