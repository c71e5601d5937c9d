using Dorlavex.Master.Abstractions.Settings;
using Dorlavex.Master.Settings.TypedValues;
namespace Dorlavex.App.Settings
{
    /// <summary>
    /// The per-database "Feature_NextGenETL" mode.
    /// </summary>
    public interface INextGenETLSetting : IDorlavexSetting<NextGenETLSettingValue>
    {
    }
}
