using Dorlavex.Master.Abstractions.Settings;
namespace Dorlavex.App.Settings
{
    /// <summary>
    /// The per-database "NextGenDesignerBuildLambdaName" lambda name.
    /// </summary>
    public interface INextGenDesignerBuildLambdaNameSetting : IDorlavexSetting
    {
    }
}
