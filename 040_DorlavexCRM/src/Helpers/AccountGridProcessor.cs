/*
 * Configures the grid base for accounts, which are rows of the Contact table aliased as Account,
 * limited to Type 'Account' and not deleted, with primary-contact and owner joins available.
 */
using System.Data.SqlClient;
using Dorlavex.CRM.Models;
using System.Collections.Generic;

namespace Dorlavex.CRM.Helpers
{
    public class AccountGridProcessor : AbstractGridProcessor
    {
        private const string ACCOUNT_TABLE_ALIAS = "[Account]";
        private const string CONTACT_TABLE_NAME = "[Contact]";
        private const string PRIMARY_CONTACT_TABLE_ALIAS = "[PrimaryContact]";

        public AccountGridProcessor(
            SqlConnection sqlConnection,
            System.Lazy<IEnumerable<CRMOwner>> lazyOwners)
            : base(sqlConnection, lazyOwners) { }

        protected override string MainTableAlias => ACCOUNT_TABLE_ALIAS;
        /// <summary>
        /// Accounts share the Contact table with contacts, and the raw WHERE clause separates them
        /// by Type.
        /// </summary>
        protected override string MainTableName => CONTACT_TABLE_NAME;

        protected override string GetRawWhereClause()
        {
            return "[Account].[Type] = 'Account' \nAND [Account].[IsDeleted] = 0";
        }

        protected override List<RelatedEntity> GetRelatedEntities()
        {
            return new List<RelatedEntity>
            {
                new RelatedEntity{
                    // Joins the contact whose ParentID is this account and whose IsPrimary is 1,
                    // so PrimaryContact.* columns read that contact.
                    Name = "PrimaryContact",
                    Alias = PRIMARY_CONTACT_TABLE_ALIAS,
                    LeftJoinDefinition = $"{CONTACT_TABLE_NAME} {PRIMARY_CONTACT_TABLE_ALIAS} ON {PRIMARY_CONTACT_TABLE_ALIAS}.[ParentID] = [Account].[ID] AND {PRIMARY_CONTACT_TABLE_ALIAS}.[IsPrimary] = 1"
                },
                GenerateOwnerRelatedEntity(),
            };
        }

        /// <summary>
        /// A requested Location column is read from the office column and still returned as
        /// Location.
        /// </summary>
        protected override Dictionary<string, string> GetRequestColumnToSqlColumns()
        {
            return new Dictionary<string, string>
            {
                { "location", "office" },
            };
        }
    }
}
