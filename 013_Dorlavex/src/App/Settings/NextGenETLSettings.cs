/*
 * Builds the full set of next-gen ETL settings for one app context and one database when it is
 * constructed.
 */
using Dorlavex.Master.Settings;
namespace Dorlavex.App.Settings
{
    internal class NextGenETLSettings : INextGenETLSettings
    {
        public INextGenETLSetting FeatureFlag { get; }
        public INextGenBFETLSetting BF_ETL { get; }
        public INextGenBuildLambdaNameSetting BuildLambdaName { get; }
        public INextGenDesignerBuildLambdaNameSetting DesignerBuildLambdaName { get; }
        public IEtlSqlUserPasswordSetting SqlUserPassword { get; }
        public IEtlSqlUserUsernameSetting SqlUserUsername { get; }
        /// <summary>
        /// Creates all six settings eagerly. databaseID reaches only the two lambda-name settings
        /// and the feature flag; BF_ETL and the two SQL user settings are not database-scoped, and
        /// the SQL user settings read only master base settings.
        /// </summary>
        public NextGenETLSettings(AppContext appContext,int databaseID)
        {
            BF_ETL = new NextGenBFETLSetting(appContext);
            BuildLambdaName = new NextGenBuildLambdaNameSetting(appContext,databaseID);
            DesignerBuildLambdaName = new NextGenDesignerBuildLambdaNameSetting(appContext,databaseID);
            FeatureFlag = new NextGenETLSetting(appContext,databaseID);
            SqlUserPassword = new EtlSqlUserPasswordSetting(appContext.Master.BaseSettings);
            SqlUserUsername = new EtlSqlUserUsernameSetting(appContext.Master.BaseSettings);
        }
    }
}
