/*
 * Chooses an IBuildScheduler for a given database build request type.
 */
using Dorlavex.Master.Constants;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IBuildSchedulerFactory
    {
        IBuildScheduler Create(DatabaseBuildRequestType buildRequestType);
    }
}
