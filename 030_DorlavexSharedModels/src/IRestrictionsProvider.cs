using Dorlavex.QueryModels;
using System.Linq;

namespace Dorlavex.SharedModels
{
    /// <summary>
    /// Yields restrictions already normalised, with user placeholders resolved.
    /// </summary>
    public interface IRestrictionsProvider
    {
        /// <summary>
        /// Get the restriction combined from the specified database and groups. Has user and group wildcards special
        /// treatment.
        /// </summary>
        NormalizedRestriction GetRestrictionForUserAndDatabase(int userID, int databaseID);
        /// <summary>
        /// Takes the RestrictionXml itself. A NormalizedRestriction can be passed through its
        /// implicit conversion.
        /// </summary>
        void UpdateFromDatabaseHistory(RestrictionXml restriction, int databaseID);
    }
}
