/*
 * Picks the default query for a database: finance databases go to GenerateDefaultFinanceQuery and
 * all others to GenerateDefaultStandardQuery. ForDorlavexUserDatabase first gathers the user's
 * profile, measure formatting and database settings, together with both metadata sets, into a
 * DefaultQueryQuery.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.DefaultQueries
{
    public class GenerateDefaultQuery : IQueryHandler<DefaultQueryQuery, QueryXml>
    {
        public static QueryXml ForDorlavexUserDatabase(UserDatabase userDatabase,
            DatabaseMetadata databaseMetadata, UserDatabaseMetadata userDatabaseMetadata)
        {
            // The profile comes from GetProfileOrDefault, and the settings manager reads the
            // settings of the user's database.
            var userProfile = userDatabase.User.GetProfileOrDefault();

            var defaultQueryQuery = new DefaultQueryQuery
            {
                DatabaseID = userDatabase.DatabaseID,
                DatabaseSettings = new SettingsManager<Setting>(userDatabase.Database),
                UserProfile = userProfile,
                UserMeasureFormatting = userDatabase.User.UserMeasureFormattings,
                DatabaseMetadata = databaseMetadata,
                UserDatabaseMetadata = userDatabaseMetadata
            };

            return new GenerateDefaultQuery().Handle(defaultQueryQuery);
        }

        public QueryXml Handle(DefaultQueryQuery query)
        {
            QueryXml queryXml;
            if (query.DatabaseMetadata.IsFinance)
            {
                queryXml = new GenerateDefaultFinanceQuery().Handle(query);
            }
            else
            {
                queryXml = new GenerateDefaultStandardQuery().Handle(query);
            }

            return queryXml;
        }
    }
}
