/*
 * Internal query that names a database by ID and supplies its settings context. It is answered
 * with a Setting.
 */
using static Shared.Constants;
using Dorlavex.Master.Models;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
    internal class GetAccountRestrictionsSettingQuery: Shared.CQS.IQuery<Setting>
    {
        internal int DatabaseID { get; set; }
        internal IDatabaseSettingsContext DatabaseSettings { get; set; }
    }
}
