/*
 * Throws NotAuthorisedException when a query touches a dimension or stream the user cannot see.
 * Dimension access compares the query's levels and view dimension with the user's dimensions,
 * counting only names known to the database metadata. Stream access needs every stream in the
 * query, main and variance, to be in the user's list. When two feature settings are both on, Trial
 * Balance is checked as Profit and Loss plus Balance Sheet. Both checks are public static and can
 * be called without an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.Database.Metadata;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;
using Shared.Exceptions;

namespace Dorlavex.Models.QueryExecution.Validation
{
    // Throws if query is not viewable by user
    internal class QueryIsAuthorisedValidation : IValidation
    {
        public QueryIsAuthorisedValidation(
            DatabaseMetadata databaseMetadata,
            UserDatabaseMetadata userDatabaseMetadata,
            Dictionary<string, object> settingsDictionary
        )
        {
            DatabaseMetadata = databaseMetadata ?? throw new ArgumentNullException(nameof(databaseMetadata));
            UserDatabaseMetadata = userDatabaseMetadata ?? throw new ArgumentNullException(nameof(userDatabaseMetadata));
            SettingsDictionary = settingsDictionary;
        }

        DatabaseMetadata DatabaseMetadata { get; }
        UserDatabaseMetadata UserDatabaseMetadata { get; }
        Dictionary<string, object> SettingsDictionary { get; }

        /// <summary>
        /// Dimensions are checked before streams, so a query that fails both reports the dimension
        /// message.
        /// </summary>
        public void ApplyTo(QueryXml queryXml)
        {
            List<Dimension> dimensionsAvailableToViewer = UserDatabaseMetadata.Dimensions;
            if (!QueryIsViewableBasedOnAvailableDimensions(queryXml, dimensionsAvailableToViewer, DatabaseMetadata))
            {
                throw new NotAuthorisedException(Language.YouDoNotHaveAccessToSelectedDimension);
            }
            if (!QueryIsViewableBasedOnAvailableStreams(queryXml, UserDatabaseMetadata.Streams.Select(s => s.Name).ToList(), SettingsDictionary))
            {
                throw new NotAuthorisedException(Language.YouDoNotHaveAccessToSelectedStream);
            }
        }

        public static bool QueryIsViewableBasedOnAvailableDimensions(
            QueryXml queryXml,
            List<Dimension> dimensionsAvailableToViewer,
            DatabaseMetadata databaseMetadata
        )
        {
            var queryLevels = queryXml.View.Levels.Select(l => l.Name).ToList();
            var dimensionsAvailableToViewerNames = dimensionsAvailableToViewer.Select(d => d.Name);
            var metadataDimensionNames = databaseMetadata.Dimensions.Select(d => d.Name);

            // The view dimension is checked like any level.
            queryLevels.Add(queryXml.View.Dimension);

            // Names absent from the metadata are ignored, so only real dimensions the user lacks
            // deny access. For example, with levels [Region, Product], a view of Customer and a
            // user holding Region and Customer, Product is in the metadata but not in the user's
            // list, so the result is false. Company and transaction queries skip this check.
            return
                queryXml.IsCompany() ||
                queryXml.IsTransaction() ||
                !queryLevels.Any(d => metadataDimensionNames.Contains(d) && !dimensionsAvailableToViewerNames.Contains(d));
        }

        public static bool QueryIsViewableBasedOnAvailableStreams(
            QueryXml queryXml,
            IList<string> streamsAvailableToViewer,
            Dictionary<string, object> settingsDictionary
        )
        {
            var queryVarianceStreamNames =
                queryXml.View.VarianceStreams.Select(varianceStream => varianceStream.Name).ToList();

            // A set merges the main stream with the variance streams and drops duplicates.
            var queryStreamNames = new HashSet<string>(queryVarianceStreamNames) { queryXml.View.Stream };

            // A setting counts as on only when present and true. The cast expects the stored value
            // to be a bool.
            bool previousBankBalanceSettingEnabled = settingsDictionary.TryGetValue("Feature_ETL_ExcludeTrialBalance", out object previousBankBalanceSetting) && (bool)previousBankBalanceSetting;
            bool dorlavexFinanceEnabled = settingsDictionary.TryGetValue("Feature_FSApp", out object dorlavexFinanceSetting) && (bool)dorlavexFinanceSetting;

            // With both settings on, Trial Balance is replaced by Profit and Loss and Balance
            // Sheet. The user then needs both of those, not Trial Balance itself.
            if (previousBankBalanceSettingEnabled && dorlavexFinanceEnabled)
            {
                if (queryStreamNames.Contains("Trial Balance"))
                {
                    queryStreamNames.Remove("Trial Balance");
                    queryStreamNames.Add("Profit and Loss");
                    queryStreamNames.Add("Balance Sheet");
                }
            }

            // For example, main stream Sales with variance stream Budget needs both Sales and
            // Budget in the user's list.
            return queryStreamNames.All(streamName => streamsAvailableToViewer.Contains(streamName));
        }
    }
}
