namespace Dorlavex.Master.Helpers.DatabaseBuild.Validation
{
    /// <summary>
    /// Limits and log titles of the data item conversion checks.
    /// </summary>
    internal static class DataItemConstants
    {
        /// <summary>
        /// The most bad rows a check fetches; reaching it means there may be more.
        /// </summary>
        public const int WarningRowThreshold = 100;

        public enum Stages
        {
            DataItem
        }

        /// <summary>
        /// The title under which a stage's entries appear in the build log.
        /// </summary>
        public static string ToLogContext(this Stages stage) => stage.ToString();
    }
}
