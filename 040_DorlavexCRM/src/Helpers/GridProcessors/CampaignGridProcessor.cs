/*
 * Points the shared grid processing at the Campaign table. The overrides give its name and alias,
 * no raw filter of their own and a single related entity: the owner.
 */
using System.Data.SqlClient;
using Dorlavex.CRM.Models;
using System.Collections.Generic;

namespace Dorlavex.CRM.Helpers.GridProcessors
{
    /// <summary>
    /// Grid over the Campaign table; campaigns have no soft delete, so every row is listed.
    /// </summary>
    public class CampaignGridProcessor : AbstractGridProcessor
    {
        /// <summary>
        /// The alias and the table name are the same bracketed text, so columns are qualified by
        /// the table's own name.
        /// </summary>
        private const string CAMPAIGN_TABLE_ALIAS = "[Campaign]";
        private const string CAMPAIGN_TABLE_NAME = "[Campaign]";

        public CampaignGridProcessor(
            SqlConnection sqlConnection,
            System.Lazy<IEnumerable<CRMOwner>> lazyOwners)
            : base(sqlConnection, lazyOwners) { }

        protected override string MainTableAlias => CAMPAIGN_TABLE_ALIAS;
        protected override string MainTableName => CAMPAIGN_TABLE_NAME;

        protected override string GetRawWhereClause()
        {
            return null;
        }

        protected override List<RelatedEntity> GetRelatedEntities()
        {
            // The owner relation comes from the base class's helper, so it is built the same way
            // as in the other grids.
            return new List<RelatedEntity>
            {
                GenerateOwnerRelatedEntity(),
            };
        }
    }
}
