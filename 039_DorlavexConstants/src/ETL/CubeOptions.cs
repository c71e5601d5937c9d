namespace Dorlavex.Constants.ETL
{
    /// <summary>
    /// Cube Options read by ETL Process
    /// </summary>
    public static class CubeOptions
    {
        /// <summary>
        /// Next Gen project version number
        /// </summary>
        public const string PROJECT_VERSION = "ProjectVersion";

        /// <summary>
        /// Whether cube is a nextgen project or not
        /// </summary>
        public const string NEXT_GEN_ETL_TYPE = "NextGenETLType";

        /// <summary>
        /// Next Gen Build version number
        /// </summary>
        public const string NEXT_GEN_BUILD_VERSION = "NextGenBuildVersion";

        /// <summary>
        /// latest modified date of cube manifest
        /// </summary>
        public const string MODIFIED_ON = "ModifiedOn";

        /// <summary>
        /// Post Build Modified on
        /// </summary>
        public const string POST_BUILD_MODIFIED_ON = "PostBuildModifiedOn";
    }
}
