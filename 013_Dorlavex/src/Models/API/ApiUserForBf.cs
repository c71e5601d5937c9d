/*
 * Reduced user shape with identity, contact, language and budgeting and forecasting permissions.
 * Like ApiUser, its ID goes through the UserId converter.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Models.API
{
    public class ApiUserForBf
    {
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Email { get; set; }

        public ApiUserBudgetingAndForecastingPermissions BudgetingAndForecasting { get; set; }

        public string Language { get; set; }

        public Guid GlobalID { get; set; }
    }
}
