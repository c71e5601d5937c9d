using Dorlavex.Master.Abstractions.Settings;
namespace Dorlavex.App.Settings
{
    /// <summary>
    /// The per-database "NextGenBuildApiLambdaName" lambda name.
    /// </summary>
    public interface INextGenBuildLambdaNameSetting : IDorlavexSetting
    {
    }
}
