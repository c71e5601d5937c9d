/*
 * Supplies a single TimeSpan build delay and takes no database or organisation input.
 */
namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IGlobalBuildDelayProvider
    {
        System.TimeSpan GetBuildDelay();
    }
}
