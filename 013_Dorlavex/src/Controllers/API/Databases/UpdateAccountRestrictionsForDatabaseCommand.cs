/*
 * Input for UpdateAccountRestrictionsForDatabase: the account codes to restrict and the database
 * whose setting stores them.
 */
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases
{
    public class UpdateAccountRestrictionsForDatabaseCommand
    {
        public List<string> AccountCodesToBeRestricted { get; set; }

        public int DatabaseID { get; set; }
    }
}
