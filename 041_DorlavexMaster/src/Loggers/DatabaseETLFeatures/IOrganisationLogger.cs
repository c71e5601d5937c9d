/*
 * A single parameterless Log call; what gets recorded comes from the implementation.
 */
namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public interface IOrganisationLogger
    {
        void Log();
    }
}
