using Dorlavex.Master.Abstractions.Settings;
namespace Dorlavex.App.Settings
{
    /// <summary>
    /// The "NextGen_BF_ETL" flag (cloud setting, overridable in master).
    /// </summary>
    public interface INextGenBFETLSetting : IDorlavexSetting<bool>
    {
    }
}
