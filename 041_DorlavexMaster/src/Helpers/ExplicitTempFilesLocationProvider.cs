namespace Dorlavex.Master.Helpers;

/// <summary>
/// Provides an explicit temp files location
/// </summary>
public class ExplicitTempFilesLocationProvider : ITempFilesLocationProvider
{
    /// <summary>
    /// The path is stored as given, with no check that it exists.
    /// </summary>
    public ExplicitTempFilesLocationProvider(string tempFilesLocation)
    {
        TempFilesLocation = tempFilesLocation;
    }

    public string TempFilesLocation { get; }
}
