/*
 * Applies a repair to a Project and returns a bool.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repairing
{
    internal interface Repairer
    {
        bool Repair(Project toRepair);
    }
}
