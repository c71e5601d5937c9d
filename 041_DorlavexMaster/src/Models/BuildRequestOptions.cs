/*
 * Immutable value carrying a single flag, whether data conversion warnings are logged during a
 * build.
 */
namespace Dorlavex.Master.Models
{
    public struct BuildRequestOptions
    {
        public BuildRequestOptions(bool logDataConversionWarnings)
        {
            LogDataConversionWarnings = logDataConversionWarnings;
        }

        public bool LogDataConversionWarnings { get; }

        /// <summary>
        /// Default turns logging off, matching default(BuildRequestOptions), whose flag is false.
        /// </summary>
        public static BuildRequestOptions Default = new BuildRequestOptions(false);
    }
}
