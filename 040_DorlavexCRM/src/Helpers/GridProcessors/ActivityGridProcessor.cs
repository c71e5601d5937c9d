/*
 * Supplies the abstract grid processor with what an activity grid needs: the main table and alias,
 * a raw filter for non-deleted rows, the left joins the request may reach, and one renamed request
 * column. Lookup joins go to campaign, type, status and call-type tables by ID. The owner entities
 * join the owner CTE by a correlated subquery on the activity's parent, and each one yields an
 * owner only when the parent has the matching Type; otherwise its columns stay null.
 */
using System.Data.SqlClient;
using Dorlavex.CRM.Models;
using System.Collections.Generic;

namespace Dorlavex.CRM.Helpers.GridProcessors
{
    /// <summary>
    /// Grid over the Activity table. An activity's parent is an account, contact or lead row of
    /// the Contact table; the restriction filters reach that parent's owner through the
    /// AccountOwner, ContactOwner, LeadOwner and ContactAccountOwner entities (see
    /// GridRequestFilterUtilities.GetUserRestrictionAsActivityFilter).
    /// </summary>
    public class ActivityGridProcessor : AbstractGridProcessor
    {
        /// <summary>
        /// The alias is the same as the table name, so the literal [Activity] in GetRawWhereClause
        /// and in the join conditions names the main table.
        /// </summary>
        private const string ACTIVITY_TABLE_ALIAS = "[Activity]";
        private const string ACTIVITY_TABLE_NAME = "[Activity]";
        private const string CONTACT_TABLE_NAME = "[Contact]";

        public ActivityGridProcessor(
            SqlConnection sqlConnection,
            System.Lazy<IEnumerable<CRMOwner>> lazyOwners)
            : base(sqlConnection, lazyOwners) { }

        protected override string MainTableAlias => ACTIVITY_TABLE_ALIAS;
        protected override string MainTableName => ACTIVITY_TABLE_NAME;

        protected override string GetRawWhereClause()
        {
            // Raw SQL, written against the main alias; soft-deleted activities never reach the
            // grid.
            return "[Activity].[IsDeleted] = 0";
        }

        protected override List<RelatedEntity> GetRelatedEntities()
        {
            // ContactAccountOwner goes two hops: from the parent, which must be of Type Contact,
            // to that contact's ParentID row, which must be of Type Account, and then to that
            // row's OwnerID. An activity whose parent is an account or lead gets no
            // ContactAccountOwner.
            return new List<RelatedEntity>
            {
                new RelatedEntity{
                    Name = "Campaign",
                    Alias = "[Campaign]",
                    LeftJoinDefinition = $"[Campaign] [Campaign] ON [Campaign].[ID] = {ACTIVITY_TABLE_ALIAS}.[CampaignID]"
                },
                new RelatedEntity{
                    Name = "Type",
                    Alias = "[Type]",
                    LeftJoinDefinition = $"[Activity_Type] [Type] ON [Type].[ID] = {ACTIVITY_TABLE_ALIAS}.[TypeID]"
                },
                new RelatedEntity{
                    Name = "Status",
                    Alias = "[Status]",
                    LeftJoinDefinition = $"[Activity_Status] [Status] ON [Status].[ID] = {ACTIVITY_TABLE_ALIAS}.[StatusID]"
                },
                new RelatedEntity{
                    Name = "CallType",
                    Alias = "[CallType]",
                    LeftJoinDefinition = $"[Activity_CallType] [CallType] ON [CallType].[ID] = {ACTIVITY_TABLE_ALIAS}.[CallTypeID]"
                },
                new RelatedEntity{
                    // The account, contact or lead the activity belongs to.
                    Name = "Parent",
                    Alias = "[Parent]",
                    LeftJoinDefinition = $"{CONTACT_TABLE_NAME} [Parent] ON [Parent].[ID] = {ACTIVITY_TABLE_ALIAS}.[ParentID]"
                },
                GenerateParentOwnerRelatedEntity("AccountOwner", "Account"),
                GenerateParentOwnerRelatedEntity("ContactOwner", "Contact"),
                GenerateParentOwnerRelatedEntity("LeadOwner", "Lead"),
                new RelatedEntity{
                    // The owner of the account of the contact the activity belongs to.
                    Name = "ContactAccountOwner",
                    Alias = "[ContactAccountOwner]",
                    LeftJoinDefinition = $@"{OWNER_CTE_NAME} [ContactAccountOwner] ON [ContactAccountOwner].[ID] = (SELECT [ContactAccountOwnerAccount].[OwnerID] FROM {CONTACT_TABLE_NAME} [ContactAccountOwnerContact] INNER JOIN {CONTACT_TABLE_NAME} [ContactAccountOwnerAccount] ON [ContactAccountOwnerAccount].[ID] = [ContactAccountOwnerContact].[ParentID] AND [ContactAccountOwnerAccount].[Type] = 'Account' WHERE [ContactAccountOwnerContact].[ID] = {ACTIVITY_TABLE_ALIAS}.[ParentID] AND [ContactAccountOwnerContact].[Type] = 'Contact')"
                },
                GenerateOwnerRelatedEntity(),
            };
        }

        protected override Dictionary<string, string> GetRequestColumnToSqlColumns()
        {
            // The parent account, contact or lead is requested as "ContactID".
            return new Dictionary<string, string>
            {
                { "contactid", "parentid" },
            };
        }

        /// <summary>
        /// The owner of the activity's parent when the parent is of the given contact type.
        /// </summary>
        private RelatedEntity GenerateParentOwnerRelatedEntity(string name, string parentType)
        {
            // For example, ("AccountOwner", "Account") gives the alias [AccountOwner] and the
            // subquery alias [AccountOwnerAccount].
            var alias = $"[{name}]";
            // Each call builds its own subquery alias, so the three generated joins don't clash
            // with each other or with [Parent].
            var parentAlias = $"[{name}{parentType}]";

            // parentType goes into the SQL as a quoted literal, so callers pass only the fixed
            // type names above.
            return new RelatedEntity
            {
                Name = name,
                Alias = alias,
                LeftJoinDefinition = $"{OWNER_CTE_NAME} {alias} ON {alias}.[ID] = (SELECT {parentAlias}.[OwnerID] FROM {CONTACT_TABLE_NAME} {parentAlias} WHERE {parentAlias}.[ID] = {ACTIVITY_TABLE_ALIAS}.[ParentID] AND {parentAlias}.[Type] = '{parentType}')"
            };
        }
    }
}
