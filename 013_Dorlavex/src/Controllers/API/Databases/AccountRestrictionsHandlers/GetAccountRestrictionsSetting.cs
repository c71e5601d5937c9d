/*
 * Reads the setting named "TransactionModeAccountRestrictions" for the query's database from the
 * query's DatabaseSettings.
 */
using Dorlavex.Master.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
    class GetAccountRestrictionsSetting : IQueryHandler<GetAccountRestrictionsSettingQuery, Setting>
    {
        public Setting Handle(GetAccountRestrictionsSettingQuery query)
        {
            return query.DatabaseSettings.GetByDatabaseAndName(query.DatabaseID, "TransactionModeAccountRestrictions");
        }
    }
}
