/*
 * Supplies one sample ApiUser as Swashbuckle example data, built afresh on each call.
 */
using Dorlavex.Models.API;
using Swashbuckle.Examples;

namespace Dorlavex.Models.Swagger
{
    public class ApiUserExample : IExamplesProvider
    {
        /// <summary>
        /// Field values equal the first user of ApiUserExampleMultiple, except that both
        /// budgeting-and-forecasting permissions are false here, giving a user without that access.
        /// </summary>
        public object GetExamples() => new ApiUser
        {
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
                HasAccess = false,
                CanManageBudgetsAndForecasts = false
            }
        };
    }
}
