using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Master.Settings
{
    /// <summary>The global "DorlavexRebatesWebUrl" master setting.</summary>
    public interface IDorlavexRebatesWebUrlSetting : IDorlavexSetting
    {
    }
}
