/*
 * Starts a designer build under a GUID build ID, then reports its status using that same GUID and
 * the database ID.
 */
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using System;

namespace Dorlavex.Jobs.NextGenETL
{
    public interface INextGenDesignerBuildJobService
    {
        LambdaResponse GetStatus(Guid buildID, int databaseID);

        void Start(int databaseID, long databaseVersion, Guid buildID, Dorlavex.Master.Models.Project.Project design, int designVersion);
    }
}
