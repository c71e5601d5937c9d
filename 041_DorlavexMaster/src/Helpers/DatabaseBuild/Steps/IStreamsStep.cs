/*
 * A build step that adds a nullable HasDataWarnings flag.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal interface IStreamsStep : IBuildStep
    {
        bool? HasDataWarnings { get; }
    }
}
