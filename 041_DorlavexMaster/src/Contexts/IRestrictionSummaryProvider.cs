using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts {
    /// <summary>
    /// Provides access to restriction summaries for various situations, allowing a single method to
    /// apply a common minimum level of restriction.
    /// </summary>
    public interface IRestrictionSummaryProvider {
        /// <summary>
        /// When treatNoAccessAsDefaultAccess is true, users without access are summarised as if
        /// they had default access.
        /// </summary>
        BulkRestrictionSummary GetRestrictionSummaryForUsersAndDatabase(List<int> userIDs, int databaseID,
            IEnumerable<string> subDatabaseNames, bool treatNoAccessAsDefaultAccess);

        /// <summary>
        /// Parameter is named userIDs but takes user models, not IDs.
        /// </summary>
        BulkRestrictionSummary.ItemVisibilityDetails GetRestrictionItemVisibilitiesForUsersAndDatabase(List<IUserModel> userIDs, int databaseID,
            BulkRestrictionSummary.ItemType itemType, string itemName, bool treatNoAccessAsDefaultAccess);

        List<BulkRestrictionSummary.UserDetails>
            GetUserRestrictionDetailsForUsersAndDatabase(List<IUserModel> users, int databaseID, bool treatNoAccessAsDefaultAccess);

        /// <summary>
        /// Scoped to one sub-database of the given database.
        /// </summary>
        BulkRestrictionSummary.SubDatabaseAssignmentDetails
            GetAssignmentsForUsersAndSubDatabase(List<IUserModel> users, int databaseID, string subDatabaseName,
                bool treatNoAccessAsDefaultAccess);
    }
}
