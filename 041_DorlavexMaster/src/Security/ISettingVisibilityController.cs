using System.Collections.Generic;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// Which global settings any signed-in user may read by name (GET api/settings/query); all
    /// others are for administrators, through the settings authoriser.
    /// </summary>
    public interface ISettingVisibilityController
    {
        IEnumerable<string> AllowedNames { get; }
    }
}
