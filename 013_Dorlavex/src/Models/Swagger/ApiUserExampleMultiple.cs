/*
 * Supplies a list of two sample ApiUser records as Swashbuckle example data. The users differ in
 * licences, group, team and profile, and their budgeting-and-forecasting permissions range from
 * full rights for the first to none at all for the second.
 */
using Dorlavex.Models.API;
using Swashbuckle.Examples;
using System.Collections.Generic;

namespace Dorlavex.Models.Swagger
{
    public class ApiUserExampleMultiple : IExamplesProvider
    {
        /// <summary>
        /// A new list is built on every call, so no instance is shared between callers.
        /// </summary>
        public object GetExamples() => new List<ApiUser>
        {
            new ApiUser
            {
                // This first user is identical to the first in ApiUserBFExampleMultiple and
                // matches ApiUserExample except for its full budgeting permissions.
                CRMLicence = false,
                Email = "alice.smith@example.com",
                Group = "Finance",
                ID = 23,
                IsLDAPAuthenticated = false,
                Name = "Alice Smith",
                DorlavexLicence = "Full",
                ProfileID = 1,
                RebatesLicence = true,
                Team = "Sales",
                Territory = "NSW",
                Timezone = "Australia/Sydney",
                Username = "alice_smith",
                BudgetingAndForecasting = new ApiUserBudgetingAndForecastingPermissions
                {
                    HasAccess = true,
                    CanManageBudgetsAndForecasts = true
                }
            },
            new ApiUser
            {
                CRMLicence = true,
                Email = "bob.smith@example.com",
                Group = "Marketing",
                ID = 56,
                IsLDAPAuthenticated = false,
                Name = "Bob Smith",
                DorlavexLicence = "Viewer",
                ProfileID = 4,
                RebatesLicence = false,
                Team = "Newsletters",
                Territory = "NSW",
                Timezone = "Australia/Sydney",
                Username = "bob_smith",
                BudgetingAndForecasting = new ApiUserBudgetingAndForecastingPermissions
                {
                    HasAccess = false,
                    CanManageBudgetsAndForecasts = false
                }
            },
        };
    }
}
