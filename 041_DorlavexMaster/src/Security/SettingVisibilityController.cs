using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorlavex.Master.Constants;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// The global settings a front end reads for any user: the feature flags (the SystemSettings
    /// keys beginning "Feature_") and the financial statements' exchange-rate sync configuration.
    /// None holds a secret, and a key listed in SystemSettings.HiddenSystemSettings is never
    /// visible. Names match exactly (case-sensitive), as the settings are stored.
    /// </summary>
    public class SettingVisibilityController : ISettingVisibilityController
    {
        private static readonly ISet<string> Visible = new HashSet<string>(
            typeof(SystemSettings)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral && f.FieldType == typeof(string))
                .Select(f => (string)f.GetRawConstantValue())
                .Where(name => name.StartsWith("Feature_"))
                .Append(SystemSettings.FinancialStatements.EXCHANGE_RATES_SYNC_CONFIG)
                .Where(name => !SystemSettings.HiddenSystemSettings.Contains(name)));

        public IEnumerable<string> AllowedNames => Visible;
    }
}
