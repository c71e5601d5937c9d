/*
 * Builds a profile settings map from the viewer profile's settings and carries over only the
 * BudgetingAndForecasting flag from the user's current settings.
 */
using System.Collections.Generic;
using Dorlavex.Models.Master;

namespace Dorlavex.Controllers.API.Users
{
    public static class CreateViewerUserSpecificProfileSettings
    {
        public static Dictionary<string,bool> Create (Dictionary<string,bool> currentProfileSettings, ICollection<ProfileSetting> viwerProfileSettings)
        {
            var profileSettings = new Dictionary<string, bool>();
            bool budgetingAndForecasting;
            // When the key is missing, TryGetValue leaves the flag false.
            currentProfileSettings.TryGetValue("BudgetingAndForecasting", out budgetingAndForecasting);
            foreach (var setting in viwerProfileSettings)
            {
                profileSettings.Add(setting.Name, setting.Value);
            }

            // Dictionary.Add throws if the viewer settings repeat a name or already contain
            // BudgetingAndForecasting.
            profileSettings.Add("BudgetingAndForecasting", budgetingAndForecasting);

            return profileSettings;
        }
    }
}
