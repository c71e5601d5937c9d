/*
 * Decides a PreBuildStatus for an EFDatabase from its project's DataPoolItem list and the build
 * request metadata.
 */
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Database {
    public interface IPreBuildStatusProvider {
        PreBuildStatus GetPreBuildStatus(
            EFDatabase database, IEnumerable<DataPoolItem> projectItems,
            BuildRequestMetadata buildRequestMetadata);
    }
}
