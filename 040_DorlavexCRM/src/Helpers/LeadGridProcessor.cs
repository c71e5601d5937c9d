/*
 * Configures the grid base for leads, which are rows of the Contact table aliased as Lead, limited
 * to Type 'Lead' and not deleted. Leads can join their job title and owner, and because no column
 * renames are overridden, request names are read as they are.
 */
using System.Data.SqlClient;
using Dorlavex.CRM.Models;
using System.Collections.Generic;

namespace Dorlavex.CRM.Helpers
{
    public class LeadGridProcessor : AbstractGridProcessor
    {
        private const string CONTACT_TABLE_NAME = "[Contact]";
        private const string JOB_TITLE_TABLE_ALIAS = "[JobTitle]";
        private const string JOB_TITLE_TABLE_NAME = "[Contact_JobTitle]";
        private const string LEAD_TABLE_ALIAS = "[Lead]";

        public LeadGridProcessor(
            SqlConnection sqlConnection,
            System.Lazy<IEnumerable<CRMOwner>> lazyOwners)
            : base(sqlConnection, lazyOwners) { }

        protected override string MainTableAlias => LEAD_TABLE_ALIAS;
        /// <summary>
        /// Leads share the Contact table with contacts and accounts and are told apart only by the
        /// Type condition.
        /// </summary>
        protected override string MainTableName => CONTACT_TABLE_NAME;

        protected override string GetRawWhereClause()
        {
            return "[Lead].[Type] = 'Lead' \nAND [Lead].[IsDeleted] = 0";
        }

        protected override List<RelatedEntity> GetRelatedEntities()
        {
            return new List<RelatedEntity>
            {
                new RelatedEntity{
                    // Joins Contact_JobTitle through the lead's JobTitleID, so JobTitle.* columns
                    // read the matching title row.
                    Name = "JobTitle",
                    Alias = JOB_TITLE_TABLE_ALIAS,
                    LeftJoinDefinition = $@"{JOB_TITLE_TABLE_NAME} {JOB_TITLE_TABLE_ALIAS} ON {LEAD_TABLE_ALIAS}.[JobTitleID] = {JOB_TITLE_TABLE_ALIAS}.[ID]"
                },
                GenerateOwnerRelatedEntity(),
            };
        }
    }
}
