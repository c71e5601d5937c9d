/*
 * Exposes the location used for temporary files as a string.
 */
namespace Dorlavex.Master.Helpers
{
    public interface ITempFilesLocationProvider
    {
        string TempFilesLocation { get; }
    }
}
