using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// Names of applications that can emit records.
    /// </summary>
    public enum AppNameEnum
    {
        CORE_DORLAVEX,
        CONSOLE,

        /// <summary>No application named (an error logged where the source is unknown).</summary>
        None,
    }
}
