/*
 * A build step that receives its dimension through SetDimension, which returns the step type so
 * calls can be chained.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal interface ICreateDimensionTableStep : IBuildStep
    {
        ICreateDimensionTableStep SetDimension(IDimension dimension);
    }
}
