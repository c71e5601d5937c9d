/*
 * Holds one settable NextGenETL setting value.
 */
using Dorlavex.Master.Settings.TypedValues;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class BuildSettings
    {
        public NextGenETLSettingValue NextGenETL { get; set; }
    }
}
