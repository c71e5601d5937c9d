/*
 * Turns a query result into a table result for display or export by gathering every dependency the
 * generic converter needs into one query object. ForQueryResult first logs the query and records
 * database usage. It then loads cached metadata, builds the value formatter, link generators,
 * settings reader and conditional formatter, and calls StandardQueryResultToTableResultConverter
 * inside a connection scope. A present URL helper enables dashboard link templates, and a present
 * user enables internal link resolution. Finance queries also get a statement, query flags and an
 * optional custom sort order.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Web;
using Dorlavex.Cache;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Loggers;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Models.Master;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;
using Dorlavex.QueryModels;
using Shared;
using Shared.DateTimeProvider;
using Shared.Sql.Connection;
using Shared.Threading;
using Dorlavex.Query.Finance.Utilities;

namespace Dorlavex.Models.ProcessedQueryResult
{
    public static class ConvertQueryResultToTableResult
    {
        /// <summary>
        /// Overload for callers that cannot cancel; it passes the token from
        /// EmptyCancellationToken.
        /// </summary>
        public static TableResult ForQueryResult(TableResultRequest tableRequestResult)
        {
            return ForQueryResult(tableRequestResult, EmptyCancellationToken.GetInstance());
        }

        public static TableResult ForQueryResult(TableResultRequest request, ICancellationToken cancellationToken)
        {
            // Logging and the usage update run before any conversion work, so both are recorded
            // even if a later step throws.
            QueryLogger.Log(request.Database.ID, request.Master.User?.ID, request.TableRequest, request.QueryXml);
            new DatabaseUsageProvider(request.Services.MasterContext.Databases, StandardDateTimeProvider.INSTANCE).UpdateDatabaseUsage(request.Database.ID);

            // A null UrlHelper marks a request made outside the normal web flow; such requests get
            // no dashboard link template generator.
            bool isStandardRequest = request.UrlHelper != null;
            DatabaseMetadata databaseMetadata = request.Services.Cache.DatabaseMetadataCache.GetOrGenerateValue(request.Database.Name);

            IValueFormatter valueFormatter = GetValueFormatter(request.Services.StatementsService, request.Services.MasterContext.FinancialStatementService, request.QueryXml, request.Database);
            IPropertyColumnLinksGenerator propertyColumnLinksGenerator = GetPropertyColumnLinksGenerator(request.Master.User, request.UrlHelper);

            ReadableSettings settingsReader = new ReadableSettings(request.Services.MasterContext.Settings);
            DashboardLinkTemplateGenerator dashboardLinkTemplateGenerator = isStandardRequest ? new DashboardLinkTemplateGenerator(request.UrlHelper) : null;

            // GetDBConnection only builds the connection object; it is disposed when this block
            // ends, after Handle has produced its result.
            using (SqlConnection dbConnection = GetDBConnection(request.Services.MasterContext, request.Database))
            {
                var masterContext = request.Services.MasterContext;

                // Non-finance queries receive an empty FinancialStatementDependencies object
                // rather than null, and only finance queries look up the statement, custom sort
                // order and flags. The settings reader is passed as a delegate, so each setting is
                // read from the master settings when the converter asks for it.
                var query = new StandardQueryResultToTableResultConverterQuery
                {
                    CancellationToken = cancellationToken,
                    DashboardLinkID = request.DashboardLinkID,
                    DashboardLinkName = request.DashboardLinkName,
                    DatabaseMetadata = databaseMetadata,
                    PopulateRawValues = request.PopulateRawValues,
                    QueryXml = request.QueryXml,
                    QueryResult = request.QueryResult,
                    TableRequest = request.TableRequest,
                    IsExport = request.IsExport,
                    FinancialStatementDependency = !request.QueryXml.IsFinance() ? new StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies() : new StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies
                    {
                        CustomSortOrder = GetCustomSortOrderForFinanceQuery(request.Services.StatementsService, request.QueryXml, request.TableRequest),
                        Flags = request.QueryFlags,
                        Statement = StatementUtilities.GetStatement(request.Services.StatementsService, masterContext.FinancialStatementService, DatabaseId.From(request.Database.ID), request.QueryXml)
                    },
                    Resources = new StandardQueryResultToTableResultConverterQuery.ResourceDependencies
                    {
                        DashboardLinkTemplateGenerator = dashboardLinkTemplateGenerator,
                        DBConnection = new WrappedSqlConnection(dbConnection),
                        PropertyColumnLinksGenerator = propertyColumnLinksGenerator,
                        SettingsReader = settingName => settingsReader.GetSettingValue(settingName),
                        ValueFormatter = valueFormatter,
                        ConditionalFormatter = GetConditionalFormatter(request.QueryXml, request.QueryResult)
                    }
                };
                return new StandardQueryResultToTableResultConverter().Handle(query);
            }
        }

        /// <summary>
        /// Builds the conditional formatter from the rules stored in the query XML, together with
        /// the result's main columns, the finance flag and the view kind.
        /// </summary>
        private static IConditionalFormatter GetConditionalFormatter(QueryXml queryXml, Query.QueryResult queryResult)
        {
            return ConditionalFormatterFactory.Create(queryXml.ConditionalFormatting, queryResult.Main.Columns, queryXml.IsFinance(), queryXml.View.Kind);
        }

        /// <summary>
        /// Takes the stored connection string for the database and overrides its InitialCatalog
        /// with the database name, so the connection targets that database whatever catalog the
        /// stored string names.
        /// </summary>
        private static SqlConnection GetDBConnection(MasterContext context, Models.Master.Database database)
        {
            return new SqlConnection(
                new SqlConnectionStringBuilder(context.Databases.GetConnectionString(database.Name))
                {
                    InitialCatalog = database.Name
                }.ToString());
        }

        /// <summary>
        /// Each lookup is a lambda evaluated only when a link is resolved, against the user's
        /// databases, favourites and dashboards. Single throws when no database or more than one
        /// has the name, and First throws when nothing matches; GetInternalLinkUrl catches these
        /// and yields an empty URL.
        /// </summary>
        private static IInternalLinkHelper GetInternalLinkHelper(User currentUser, System.Web.Mvc.UrlHelper urlHelper)
        {
            return new InternalLinkHelper(urlHelper,
                getDatabaseIDByName: dbName => currentUser.UserDatabases.Select(ud => ud.Database).Single(d => d.Name == dbName).ID,
                getDatabaseIDByTitle: dbDisplayName => currentUser.UserDatabases.Select(ud => ud.Database).First(d => d.DisplayName == dbDisplayName).ID,
                getFavouriteIDByName: favouriteName => currentUser.AllFavourites.First(f => f.Name == favouriteName).ID,
                getDashboardIDByName: dashboardName => currentUser.AllDashboards.First(d => d.Name == dashboardName).ID);
        }

        /// <summary>
        /// With no user there are no databases, favourites or dashboards to look names up in, so
        /// only external links are generated; with a user, internal links go through
        /// GetInternalLinkHelper.
        /// </summary>
        private static IPropertyColumnLinksGenerator GetPropertyColumnLinksGenerator(User currentUser, System.Web.Mvc.UrlHelper urlHelper)
        {
            return currentUser != null ? new InternalAndExternalLinksGenerator(GetInternalLinkHelper(currentUser, urlHelper)) : new ExternalOnlyLinksGenerator() as IPropertyColumnLinksGenerator;
        }

        /// <summary>
        /// Returns the statement's custom sort order only when a table request exists, it asks for
        /// custom sorting and the query is a finance query; otherwise an empty sequence, never
        /// null.
        /// </summary>
        private static IEnumerable<CustomSortOrder> GetCustomSortOrderForFinanceQuery(IStatementsService statementsService, QueryXml queryXml, Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest tableRequest)
        {
            return tableRequest != null && tableRequest.useCustomSortOrder && queryXml.IsFinance()
                ? statementsService.GetCustomSortOrderByStatementID.Handle(new GetCustomSortOrderByStatementIDQuery { StatementID = queryXml.View.FinancialStatement.StatementID })
                : Enumerable.Empty<CustomSortOrder>();
        }

        /// <summary>
        /// Asks ValueFormatterFactory for a formatter matched to this query and database, giving it
        /// the statements and financial statement services.
        /// </summary>
        private static IValueFormatter GetValueFormatter(IStatementsService statementsService, IFinancialStatementService financialStatementService, QueryXml query, Models.Master.Database database)
        {
            return new ValueFormatterFactory(statementsService, financialStatementService).GetFormatterForQueryAndDatabase(query, DatabaseId.From(database.ID));
        }
    }
}
