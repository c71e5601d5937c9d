/*
 * Configures the grid base for contacts: rows of the Contact table aliased as Contact, limited to
 * Type 'Contact' and not deleted. Contacts can join their parent account, that account's owner,
 * their job title and their own owner.
 */
using System.Data.SqlClient;
using Dorlavex.CRM.Models;
using System.Collections.Generic;

namespace Dorlavex.CRM.Helpers
{
    public class ContactGridProcessor : AbstractGridProcessor
    {
        private const string ACCOUNT_OWNER_TABLE_ALIAS = "[AccountOwner]";
        private const string ACCOUNT_TABLE_ALIAS = "[Account]";
        private const string CONTACT_TABLE_ALIAS = "[Contact]";
        private const string CONTACT_TABLE_NAME = "[Contact]";
        private const string JOB_TITLE_TABLE_ALIAS = "[JobTitle]";
        private const string JOB_TITLE_TABLE_NAME = "[Contact_JobTitle]";

        public ContactGridProcessor(
            SqlConnection sqlConnection,
            System.Lazy<IEnumerable<CRMOwner>> lazyOwners)
            : base(sqlConnection, lazyOwners) { }

        protected override string MainTableAlias => CONTACT_TABLE_ALIAS;
        protected override string MainTableName => CONTACT_TABLE_NAME;

        protected override string GetRawWhereClause()
        {
            return "[Contact].[Type] = 'Contact' \nAND [Contact].[IsDeleted] = 0";
        }

        protected override List<RelatedEntity> GetRelatedEntities()
        {
            return new List<RelatedEntity>
            {
                new RelatedEntity{
                    // Self-joins the Contact table, matching the contact's ParentID to the account
                    // row's ID.
                    Name = "Account",
                    Alias = ACCOUNT_TABLE_ALIAS,
                    LeftJoinDefinition = $"{CONTACT_TABLE_NAME} {ACCOUNT_TABLE_ALIAS} ON {ACCOUNT_TABLE_ALIAS}.[ID] = {CONTACT_TABLE_ALIAS}.[ParentID]"
                },
                new RelatedEntity{
                    Name = "AccountOwner",
                    Alias = ACCOUNT_OWNER_TABLE_ALIAS,
                    LeftJoinDefinition = $@"{OWNER_CTE_NAME} {ACCOUNT_OWNER_TABLE_ALIAS} ON {ACCOUNT_OWNER_TABLE_ALIAS}.[ID] = (SELECT [OwnerID] FROM {CONTACT_TABLE_NAME} [AccountOwnerAccount] WHERE [AccountOwnerAccount].[ID] = {CONTACT_TABLE_ALIAS}.[ParentID] AND [AccountOwnerAccount].[Type] = 'Account')"
                },
                new RelatedEntity{
                    Name = "JobTitle",
                    Alias = JOB_TITLE_TABLE_ALIAS,
                    LeftJoinDefinition = $@"{JOB_TITLE_TABLE_NAME} {JOB_TITLE_TABLE_ALIAS} ON {CONTACT_TABLE_ALIAS}.[JobTitleID] = {JOB_TITLE_TABLE_ALIAS}.[ID]"
                },
                GenerateOwnerRelatedEntity(),
            };
        }

        /// <summary>
        /// A requested AccountID column is read from ParentID and still returned as AccountID.
        /// </summary>
        protected override Dictionary<string, string> GetRequestColumnToSqlColumns()
        {
            return new Dictionary<string, string>
            {
                { "accountid", "parentid" },
            };
        }
    }
}
