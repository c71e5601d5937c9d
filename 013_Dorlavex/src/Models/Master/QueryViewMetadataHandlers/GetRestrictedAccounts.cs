/*
 * Reads one database's transaction-mode account restriction setting from the settings set and
 * deserialises it into a list of account codes.
 */
namespace Dorlavex.Models.Master.QueryViewMetadataHandlers
{
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers;
    using Shared.CQS;

    internal class GetRestrictedAccounts : IQueryHandler<GetRestrictedAccountsQuery, List<string>>
    {
        public List<string> Handle(GetRestrictedAccountsQuery query)
        {
            // SingleOrDefault throws if two settings share this name and database ID. With no
            // match, the null-conditional yields null, and that null is handed to the deserialiser
            // as is.
            string restrictedAccounts = query.Settings.SingleOrDefault(setting => setting.Name == "TransactionModeAccountRestrictions" && setting.DatabaseID == query.DatabaseID)?.Value;
            var deserialisedRestrictions = new DeserialiseAccountRestrictionSetting().Handle(new DeserialiseAccountRestrictionSettingQuery { RestrictedAccounts = restrictedAccounts });

            return deserialisedRestrictions.AccountCodes;
        }
    }

    internal class GetRestrictedAccountsQuery : IQuery<List<string>>
    {
        internal int DatabaseID { get; set; }

        /// <summary>
        /// A DbSet, so the lookup above is run as a query against the database rather than over an
        /// in-memory list.
        /// </summary>
        internal System.Data.Entity.DbSet<Setting> Settings { get; set; }
    }
}
