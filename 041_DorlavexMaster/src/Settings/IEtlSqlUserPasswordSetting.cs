using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Master.Settings
{
    /// <summary>The global "EtlSqlUserPassword" master setting.</summary>
    public interface IEtlSqlUserPasswordSetting : IDorlavexSetting
    {
    }
}
