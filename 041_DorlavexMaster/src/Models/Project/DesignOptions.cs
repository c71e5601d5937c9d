namespace Dorlavex.Master.Models.Project
{
    /// <summary>
    /// Names of the project options a design may set.
    /// </summary>
    public static class DesignOptions
    {
        /// <summary>
        /// The summary (index) type to build, stored as its number.
        /// </summary>
        public const string IndexingTypeOption = "IndexingType";
    }
}
