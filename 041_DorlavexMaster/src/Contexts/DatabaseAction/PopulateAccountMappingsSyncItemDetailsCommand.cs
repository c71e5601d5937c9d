/*
 * Carries the build request whose Statements list the handler fills for finance databases.
 */
using Shared.CQS;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.DatabaseAction
{
    internal class PopulateAccountMappingsSyncItemDetailsCommand
    {
        public DatabaseBuildRequest BuildRequestToPopulate { get; set; }
    }
}
