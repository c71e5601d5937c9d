/*
 * Turns the restricted-accounts XML string into a TransactionModeAccountRestrictions object. A
 * null string is not parsed and yields a new, empty object.
 */
using Shared.CQS;
using Shared.Xml;

namespace Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers
{
    class DeserialiseAccountRestrictionSetting : IQueryHandler<DeserialiseAccountRestrictionSettingQuery, TransactionModeAccountRestrictions>
    {
        public TransactionModeAccountRestrictions Handle(DeserialiseAccountRestrictionSettingQuery query)
        {
            // Only null skips the parser; any other string, including an empty one, goes to
            // DeserializeXmlFromString.
            if (query.RestrictedAccounts == null)
            {
                return new TransactionModeAccountRestrictions();
            }
            return DeserializeXmlFromString.FromString<TransactionModeAccountRestrictions>(query.RestrictedAccounts);
        }
    }

    class DeserialiseAccountRestrictionSettingQuery : IQuery<TransactionModeAccountRestrictions>
    {
        internal string RestrictedAccounts { get; set; }
    }
}
