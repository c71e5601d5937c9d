/*
 * Bundles the six next-gen ETL settings behind one read-only interface: feature flags, lambda
 * names and SQL user credentials. NextGenETLSettings implements it.
 */
using Dorlavex.Master.Settings;
namespace Dorlavex.App.Settings
{
    public interface INextGenETLSettings
    {
        INextGenBFETLSetting BF_ETL { get; }
        INextGenBuildLambdaNameSetting BuildLambdaName { get; }
        INextGenDesignerBuildLambdaNameSetting DesignerBuildLambdaName { get; }
        INextGenETLSetting FeatureFlag { get; }
        IEtlSqlUserPasswordSetting SqlUserPassword { get; }
        IEtlSqlUserUsernameSetting SqlUserUsername { get; }
    }
}
