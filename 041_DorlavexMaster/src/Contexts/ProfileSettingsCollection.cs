namespace Dorlavex.Master.Contexts
{
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Master.Models;

    /// <summary>
    /// A user's profile settings by name. With aggregate settings included, the "_Any" group keys
    /// (Mode_Any, Export_Any, ...) are added: each is true when any setting of its group is true,
    /// as the web Profile model reads them. A name with no stored setting counts as false.
    /// </summary>
    public class ProfileSettingsCollection
    {
        private static readonly IReadOnlyDictionary<string, string[]> AggregateSettings = new Dictionary<string, string[]>
        {
            ["Mode_Company_Any"] = new[] { "Mode_CompanyMoving", "Mode_CompanyPeriod", "Mode_CompanyStream", "Mode_CompanyTotal" },
            ["Mode_NonCompany_Any"] = new[] { "Mode_Custom", "Mode_Matrix", "Mode_MatrixShare", "Mode_MatrixVariance", "Mode_Moving", "Mode_Period", "Mode_Search", "Mode_Stream", "Mode_Total", "Mode_Transaction", "Mode_Variance", "Mode_PeriodVariance", "Mode_PeriodStream", "Mode_Market", "Mode_MarketVariance" },
            ["Mode_Market_Any"] = new[] { "Mode_Market", "Mode_MarketVariance" },
            ["Mode_Matrix_Any"] = new[] { "Mode_Matrix", "Mode_MatrixShare", "Mode_MatrixVariance" },
            ["Export_Any"] = new[] { "Export_CSV", "Export_PDF", "Export_Print", "Export_XLSX", "Export_Email", "Export_KML", "Export_Clipboard" },
            ["Format_Any"] = new[] { "Format_Actual", "Format_Share", "Format_DailyAverage" },
            ["Kind_Any"] = new[] { "Kind_Grid", "Kind_Chart", "Kind_Map" },
        };

        public ProfileSettingsCollection(User user, User profileUser, IEnumerable<ProfileSetting> settings, bool includeAggregateSettings)
        {
            User = user;
            ProfileUser = profileUser;
            Settings = settings.ToList();
            IncludeAggregateSettings = includeAggregateSettings;
        }

        /// <summary>
        /// The user the settings are read for.
        /// </summary>
        public User User { get; }

        /// <summary>
        /// The user whose profile holds the settings.
        /// </summary>
        public User ProfileUser { get; }

        private IList<ProfileSetting> Settings { get; }

        private bool IncludeAggregateSettings { get; }

        public Dictionary<string, bool> ToDictionary()
        {
            var result = new Dictionary<string, bool>();

            foreach (var setting in Settings)
            {
                result[setting.Name] = setting.Value;
            }

            if (IncludeAggregateSettings)
            {
                var values = new Dictionary<string, bool>(result);

                foreach (var aggregate in AggregateSettings)
                {
                    result[aggregate.Key] = aggregate.Value.Any(name => values.TryGetValue(name, out var value) && value);
                }

                result["Mode_Any"] = result["Mode_Company_Any"] || result["Mode_NonCompany_Any"];
            }

            return result;
        }
    }
}
