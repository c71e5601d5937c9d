/*
 * Runs dimension suppression through Execute, and unlike the other steps it does not extend
 * IBuildStep.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal interface IDimensionSuppressionStep
    {
        void Execute();
    }
}
