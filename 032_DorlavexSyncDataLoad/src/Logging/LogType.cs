namespace Dorlavex.Sync.DataLoad.Logging
{
    /// <summary>
    /// Level at which a step's start and end are logged.
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Processing
    }
}
