/*
 * An old name paired with the new name that replaces it.
 */
namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class StatementDetailRename
    {
        public string From { get; set; }
        public string To { get; set; }
    }
}
