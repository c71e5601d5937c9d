using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Master.Settings
{
    /// <summary>The global "EtlSqlUserUsername" master setting.</summary>
    public interface IEtlSqlUserUsernameSetting : IDorlavexSetting
    {
    }
}
