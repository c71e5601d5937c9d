/*
 * Builds the default non-finance query from database settings, the user's profile and the metadata
 * the user may see. It first requires at least one active stream. It then sets totals, net-zero
 * and month-to-date from settings, chooses the mode and kind from the profile, and picks the first
 * dimension, stream and visible measure. Finally it overrides the mode and periods for search and
 * single-period databases.
 */
using System;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.Query;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.DefaultQueries
{
    public class GenerateDefaultStandardQuery : IQueryHandler<DefaultQueryQuery, QueryXml>
    {
        public QueryXml Handle(DefaultQueryQuery query)
        {
            var userProfile = query.UserProfile;
            var queryXml = new QueryXml();

            ValidateUserDatabaseMetadataCanBeQueried(query.UserDatabaseMetadata);

            var dbSettings = query.DatabaseSettings;
            // Missing settings fall back to the defaults given here: totals shown, net-zero rows
            // shown, month-to-date off.
            var hideTotalSetting = dbSettings.GetBooleanSetting("HideTotal", false);
            queryXml.View.HideTotal = hideTotalSetting;

            var showNetZeroSetting = dbSettings.GetBooleanSetting("ShowNetZero", true);
            queryXml.View.ShowNetZero = showNetZeroSetting;

            var monthToDateSetting = dbSettings.GetBooleanSetting("DefaultMonthToDate", false);
            queryXml.View.MonthToDate = monthToDateSetting;

            // CompanyPeriod is used when no profile mode flag is set; otherwise the first set flag
            // in this order wins, so a profile with both Mode_Period and Mode_Stream gets Period.
            queryXml.View.Mode = "CompanyPeriod";
            if (userProfile.Mode_CompanyPeriod)
                queryXml.View.Mode = "CompanyPeriod";
            else if (userProfile.Mode_Period)
                queryXml.View.Mode = "Period";
            else if (userProfile.Mode_CompanyMoving)
                queryXml.View.Mode = "CompanyMoving";
            else if (userProfile.Mode_CompanyStream)
                queryXml.View.Mode = "CompanyStream";
            else if (userProfile.Mode_CompanyTotal)
                queryXml.View.Mode = "CompanyTotal";
            else if (userProfile.Mode_Search)
                queryXml.View.Mode = "Search";
            else if (userProfile.Mode_Moving)
                queryXml.View.Mode = "Moving";
            else if (userProfile.Mode_Variance)
                queryXml.View.Mode = "Variance";
            else if (userProfile.Mode_PeriodVariance)
                queryXml.View.Mode = "PeriodVariance";
            else if (userProfile.Mode_PeriodStream)
                queryXml.View.Mode = "PeriodStream";
            else if (userProfile.Mode_Stream)
                queryXml.View.Mode = "Stream";
            else if (userProfile.Mode_Total)
                queryXml.View.Mode = "Total";
            else if (userProfile.Mode_Transaction)
                queryXml.View.Mode = "Transaction";

            // First throws if the user can see no dimensions. Company modes take no dimension, so
            // the dimension and its first two properties are set only for other modes.
            var firstDimension = query.UserDatabaseMetadata.Dimensions.First();
            if (!queryXml.IsCompany())
            {
                queryXml.View.Dimension = firstDimension.Name;
                queryXml.Properties(firstDimension.Name, query.UserDatabaseMetadata.Properties[firstDimension.Name].Take(2).Select(p => p.Name).ToList());
            }

            queryXml.View.Stream = query.UserDatabaseMetadata.Streams.First().Name;
            queryXml.View.Filter = "SalesOnly";
            queryXml.View.Format = "Actual";
            queryXml.View.SortColumn = 2;
            queryXml.View.SortDescending = true;

            // Grid when Kind_Any is false or Kind_Grid is true; otherwise Chart.
            if (!userProfile.Kind_Any || userProfile.Kind_Grid)
                queryXml.View.Kind = "Grid";
            else
                queryXml.View.Kind = "Chart";

            queryXml.View.UseDefaultPeriod = true;

            // Adds only one measure: the first in metadata order that either has no formatting
            // entry for this database or is marked visible. If every measure is hidden, none is
            // added. SingleOrDefault throws if a measure has two formatting entries for the
            // database.
            foreach (var measure in query.UserDatabaseMetadata.Measures)
            {
                var userMeasureFormatting = query.UserMeasureFormatting.SingleOrDefault(umf => umf.DatabaseID == query.DatabaseID && umf.Measure == measure.Name);
                if (userMeasureFormatting == null || userMeasureFormatting.IsVisible)
                {
                    queryXml.View.Measures.Add(new QueryXml.Measure(measure.Name));
                    break;
                }
            }

            // Search databases override the mode chosen above, set the first dimension even for
            // company profiles, switch the filter to NoSales and sort by column 0 ascending.
            if (query.DatabaseMetadata.IsSearch)
            {
                queryXml.View.Mode = "Search";
                queryXml.View.Filter = "NoSales";
                queryXml.View.Dimension = firstDimension.Name;
                queryXml.Properties(firstDimension.Name, query.UserDatabaseMetadata.Properties[firstDimension.Name].Take(2).Select(p => p.Name).ToList());
                queryXml.View.SortColumn = 0;
                queryXml.View.SortDescending = false;
            }

            else if (query.DatabaseMetadata.IsSingle)
            {
                // Single-period databases use a total mode, keeping the company form only when the
                // profile asks for it. They replace the default period with one saved period
                // computed for the database, shared by the base, stream and variance periods.
                queryXml.View.Mode = userProfile.Mode_CompanyTotal ? "CompanyTotal" : "Total";
                if (!userProfile.Mode_CompanyTotal)
                {
                    queryXml.View.Dimension = firstDimension.Name;
                    queryXml.Properties(firstDimension.Name, query.UserDatabaseMetadata.Properties[firstDimension.Name].Take(2).Select(p => p.Name).ToList());
                }

                queryXml.View.UseDefaultPeriod = false;
                queryXml.View.UseSavedPeriod = true;
                queryXml.View.StreamPeriod =
                    queryXml.View.VariancePeriod =
                        queryXml.View.BasePeriod = Dorlavex.Query.QueryDefaults.GetSinglePeriod.ForDatabase(query.DatabaseMetadata);
            }

            // Standard Users should lose all their set Levels, in case permissions have changed between logins, select all levels below
            queryXml.View.Levels.Clear();

            return queryXml;
        }

        /// <summary>
        /// Only streams are checked here; an empty dimension list fails later, at First.
        /// </summary>
        private static void ValidateUserDatabaseMetadataCanBeQueried(UserDatabaseMetadata userDatabaseMetadata)
        {
            if (userDatabaseMetadata.Streams.Count == 0)
            {
                throw new Exception(Language.NoActiveStreamsAvailable);
            }
        }
    }
}
