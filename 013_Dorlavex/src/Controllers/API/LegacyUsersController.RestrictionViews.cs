using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;

namespace Dorlavex.Controllers.API
{
    public partial class LegacyUsersController
    {
        /// <summary>
        /// Resolves a User Restrictions screen request to the requested users the current user may
        /// administer and the ordinal database ID. Null when the request names no database or no
        /// users, so the endpoints answer with no content.
        /// </summary>
        private (List<IUserModel> users, int databaseID)? GetUsersAndDatabaseForRestrictionViewRequest(RestrictionViewRequest request)
        {
            if (request?.UserIDs == null || !request.UserIDs.Any() || !int.TryParse(request.DatabaseID, out var databaseID))
            {
                return null;
            }

            var users = master.Users
                .Where(u => request.UserIDs.Contains(u.ID))
                .AsEnumerable()
                .Where(u => master.User.CanAdminister(u))
                .Cast<IUserModel>()
                .ToList();

            return (users, databaseID);
        }
    }
}
