/*
 * Shared helpers for summary SQL generation: a QuantaB period-index expression, a suppression
 * check over optional dimensions, and the rule deciding whether QuantaB rows join summary views.
 */
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.Sql;
using Shared.Sql.Connection;

using System;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    internal static class SummariserUtilities
    {
        internal const string HasQuantaBRecordsSql =
            "select count(*) from [QuantaB]";

        internal static string GetQuantaBPeriodIndexDefinition(SummaryPeriodType periodType)
        {
            var periodIndexTableAliasOrName = (Identifier)"pm";
            return GetQuantaBPeriodIndexDefinition(periodType, periodIndexTableAliasOrName);
        }

        /// <summary>
        /// Uses the joined row's PeriodIndex when present, otherwise QuantaB's own period column.
        /// For a period with ID 4, that fallback is [QuantaB].[Period_4]; a negative ID uses the
        /// period's name.
        /// </summary>
        internal static string GetQuantaBPeriodIndexDefinition(
            SummaryPeriodType periodType,
            Identifier periodIndexTableAliasOrName) =>
                $"case\r\n" +
                $"    when {periodIndexTableAliasOrName}.[PeriodIndex] is null then [QuantaB].[Period_{periodType.NameOrID}]\r\n" +
                $"    else {periodIndexTableAliasOrName}.[PeriodIndex]\r\n" +
                $"end";

        /// <summary>
        /// Null entries are ignored, so callers can pass unused optional dimensions. With no
        /// arguments the result is false.
        /// </summary>
        internal static bool IsAnyDimensionSuppressed(params Dimension[] dimensions) => dimensions.Any(dimension => dimension != null && dimension.IsSuppressed);

        internal static bool ShouldIncludeQuantaBInViews(
            DatabaseFeatures databaseFeatures,
            IWrappedDBConnection dbConnection,
            TimeSpan sqlTimeout,
            bool referencesRealTimeSyncItems,
            bool isFinanceDatabase,
            bool isBFLicenced)
        {
            // The checks run in order and return at the first match. Only the last one queries the
            // database, and it includes QuantaB when [QuantaB] holds at least one row.
            if (databaseFeatures.SkipSummaryPeriodViewCreation)
            {
                return true;
            }

            if (referencesRealTimeSyncItems)
            {
                return true;
            }

            // Both flags must be true; the single & evaluates both, which has no side effect on
            // these bools.
            if (isFinanceDatabase & isBFLicenced)
            {
                return true;
            }

            if (dbConnection.Integer(HasQuantaBRecordsSql, sqlTimeout) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
