/*
 * Names a table called Branch and a column called GlobalID.
 */
namespace Dorlavex.Constants
{
    public static class DatabaseConstants
    {
        public const string BranchTableName = "Branch";
        public const string GlobalIdColumnName = "GlobalID";
    }
}
