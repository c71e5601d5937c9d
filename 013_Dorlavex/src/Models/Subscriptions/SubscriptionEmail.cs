/*
 * Builds the email for one subscription to a saved favourite query or a dashboard. It renders a
 * Handlebars body with the entity's name, link, description, alert state, last-built text,
 * schedule text and unsubscribe markup. For favourites the query result is either embedded as an
 * HTML table or attached as a CSV, XLSX or PDF file, depending on the subscription type.
 * Dashboards get the body only. Every entity-dependent value is read through EntityType, which is
 * derived from the subscription each time it is used.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using HandlebarsDotNet;
using Dorlavex.App;
using Dorlavex.Branding;
using Dorlavex.Content.email;
using Dorlavex.Database.Metadata;
using Dorlavex.Exports;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Models.QueryExporters;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Email;
using Shared.Email.StandardEmails.Models;
using Shared.Email.StandardEmails.Templating;
using Shared.Extensions;
using Database = Dorlavex.Models.Master.Database;

namespace Dorlavex.Models.Subscriptions
{
    /// <summary>
    /// Holds the subscription and its collaborators for one message build. The public Build methods
    /// are the entry points, and the private helpers only read this state.
    /// </summary>
    public class SubscriptionEmail
    {
        private readonly IStaticAssetsProvider _staticAssetsProvider;
        private ISubscription _subscription;

        private AppContext AppContext { get; }

        private DorlavexMaster Master { get; }

        public IBrandProvider BrandProvider { get; }

        private DatabaseMetadata DatabaseMetadata { get; }

        private IAlertCacheContext AlertCaches { get; }

        private ISubscribeContext Subscribes { get; }

        private IAuthorisationRequestor ApplicationUser { get; }

        private EntityConnectionStringBuilder EntityConnectionString { get; }

        /// <summary>
        /// GetSubscriptionEntityType throws when neither ID is set, and the enum has only the two
        /// listed members. So in practice these switches see only Favourite or Dashboard, and the
        /// related navigation property is expected to be loaded.
        /// </summary>
        private String EntityName
        {
            get
            {
                switch (EntityType)
                {
                    case SubscriptionHelper.SubscriptionEntityType.Favourite:
                        return _subscription.Favourite.Name;
                    case SubscriptionHelper.SubscriptionEntityType.Dashboard:
                        return _subscription.Dashboard.Name;
                    default:
                        return null;
                }
            }
        }

        private String EntityDescription
        {
            get
            {
                switch (EntityType)
                {
                    case SubscriptionHelper.SubscriptionEntityType.Favourite:
                        return _subscription.Favourite.Description;
                    case SubscriptionHelper.SubscriptionEntityType.Dashboard:
                        return _subscription.Dashboard.Description;
                    default:
                        return null;
                }
            }
        }

        private Int32 EntityID
        {
            get
            {
                switch (EntityType)
                {
                    case SubscriptionHelper.SubscriptionEntityType.Favourite:
                        return _subscription.FavouriteID.Value;
                    case SubscriptionHelper.SubscriptionEntityType.Dashboard:
                        return _subscription.DashboardID.Value;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// This is recomputed on every access. If both FavouriteID and DashboardID are set, the
        /// subscription is treated as a favourite.
        /// </summary>
        private SubscriptionHelper.SubscriptionEntityType EntityType => SubscriptionHelper.GetSubscriptionEntityType(_subscription);

        /// <summary>
        /// The connection string builder is used only by the HTML favourite path. The database
        /// metadata is read for PDF/XLSX export and as the fallback date in the last-built text.
        /// Both can be left null when those paths are not taken.
        /// </summary>
        public SubscriptionEmail(
            IAlertCacheContext alertCaches,
            ISubscribeContext subscribes,
            IAuthorisationRequestor applicationUser,
            AppContext appContext,
            DorlavexMaster master,
            ISubscription subscription,
            IBrandProvider brandProvider,
            IStaticAssetsProvider staticAssetsProvider,
            EntityConnectionStringBuilder entityConnectionString = null,
            DatabaseMetadata databaseMetadata = null)
        {
            AppContext = appContext;
            Master = master;
            BrandProvider = brandProvider;
            DatabaseMetadata = databaseMetadata;
            AlertCaches = alertCaches;
            Subscribes = subscribes;
            ApplicationUser = applicationUser;
            EntityConnectionString = entityConnectionString;
            _subscription = subscription;
            _staticAssetsProvider = staticAssetsProvider;
        }

        /// <summary>
        /// The lookup is deferred behind a Func, so a token is fetched or created only if the
        /// unsubscribe generator invokes it.
        /// </summary>
        private Func<string> UnsubscribeTokenProducer => () => Subscribes.GetOrCreateUnsubscribeTokenTokenByIDAndUserID(_subscription.FavouriteID, UserId.From(_subscription.UserID), _subscription.DashboardID);

        /// <summary>
        /// The "HTML" type renders the result table into the email body. Every other type goes to
        /// CreateMessage, which attaches a file.
        /// </summary>
        public EmailMessage BuildFavouriteMessage(
            QueryXml queryXml,
            Dorlavex.Query.QueryResult queryResult,
            SmtpMessageFactory smtpMessageFactory,
            Boolean isTest)
        {
            if (_subscription.Type == "HTML")
            {
                return CreateFavouriteHtmlMessage(queryXml, queryResult, smtpMessageFactory, isTest);
            }

            return CreateMessage(queryXml, queryResult, smtpMessageFactory, isTest);
        }

        public EmailMessage BuildDashboardMessage(
            SmtpMessageFactory smtpMessageFactory,
            Boolean isTest) => CreateMessage(smtpMessageFactory, isTest);

        /// <summary>
        /// The exporter's HTML is passed into the body template as QueryResultHtml. Unlike the
        /// attachment paths, this body is not wrapped in the notification template. The reported
        /// size is the exporter's size, or 0 when it gives none.
        /// </summary>
        private EmailMessage CreateFavouriteHtmlMessage(
            QueryXml queryXml,
            Dorlavex.Query.QueryResult result,
            SmtpMessageFactory smtpMessageFactory,
            bool isTest)
        {
            var database = _subscription.Favourite.Database;
            var exporter = new HtmlExporter(queryXml, ConstructTableResult(result, queryXml), database, null, new SqlConnectionStringBuilder(EntityConnectionString.ProviderConnectionString), false, false);

            var bodyContent = CreateMessageBodyContent(isTest, exporter.Result);

            return new EmailMessage
            {
                Message = smtpMessageFactory.CreateMessage(_subscription.User.Email, GetEmailSubjectLine(), bodyContent),
                AttachmentSizeInBytes = exporter.ResultSizeInBytes ?? 0,
            };
        }

        /// <summary>
        /// "CSV" and "XLSX" map to their exporters. Any other type, including null, produces a PDF
        /// with paragraph property values truncated. The attachment name is the branded base name
        /// plus the matching extension.
        /// </summary>
        private EmailMessage CreateMessage(
            QueryXml queryXml,
            Dorlavex.Query.QueryResult result,
            SmtpMessageFactory smtpMessageFactory,
            Boolean isTest)
        {
            String attachmentFileName;
            Byte[] attachmentBytes;

            switch (_subscription.Type)
            {
                case "CSV":
                    attachmentFileName = GetAttachmentBaseName() + ".csv";
                    attachmentBytes = new CsvExporter(ConstructTableResult(result, queryXml), null).Result;
                    break;
                case "XLSX":
                    attachmentFileName = GetAttachmentBaseName() + ".xlsx";
                    attachmentBytes = CreateWorkbookExporter(result, queryXml, WorkbookExportFileType.XLSX).Run().GetOutput();
                    break;
                default:
                    attachmentFileName = GetAttachmentBaseName() + ".pdf";
                    attachmentBytes = CreateWorkbookExporter(result, queryXml, WorkbookExportFileType.PDF, truncateParagraphPropertyValues: true).Run().GetOutput();
                    break;
            }

            var bodyContent = CreateMessageBodyContent(isTest);

            var emailSubject = GetEmailSubjectLine();

            //body
            bodyContent = new DefaultTemplateFactory().CreateNotificationEmailTemplate().Execute(new EmailNotificationModel
            {
                Greeting = null,
                Message = bodyContent,
                LogoLink = _staticAssetsProvider.GetEmailLogoUrl(),
                Title = emailSubject,
            });

            var message = smtpMessageFactory.CreateMessage(_subscription.User.Email, emailSubject, bodyContent);

            // The attachment is built from a stream over the exported bytes. AttachmentSizeInBytes
            // is taken from the byte array, not from the stream.
            using (var stream = new MemoryStream(attachmentBytes))
            {
                message.Attachments.Add(new SmtpAttachment(stream, attachmentFileName));
            }

            return new EmailMessage
            {
                Message = message,
                AttachmentSizeInBytes = attachmentBytes.Length
            };
        }

        /// <summary>
        /// This is the dashboard path: the same templated body with no attachment, so
        /// AttachmentSizeInBytes stays at its default of 0.
        /// </summary>
        private EmailMessage CreateMessage(
            SmtpMessageFactory smtpMessageFactory,
            Boolean isTest)
        {
            var bodyContent = CreateMessageBodyContent(isTest);

            var emailSubject = GetEmailSubjectLine();

            //body
            bodyContent = new DefaultTemplateFactory().CreateNotificationEmailTemplate().Execute(new EmailNotificationModel
            {
                Greeting = null,
                Message = bodyContent,
                LogoLink = _staticAssetsProvider.GetEmailLogoUrl(),
                Title = emailSubject,
            });

            var message = smtpMessageFactory.CreateMessage(_subscription.User.Email, emailSubject, bodyContent);

            return new EmailMessage
            {
                Message = message
            };
        }

        /// <summary>
        /// Produces the brand short name, a colon and a space, then the entity name. A null entity
        /// name leaves only the prefix.
        /// </summary>
        private String GetEmailSubjectLine() => $"{BrandProvider.GetBrand().Core.ShortName}: " + EntityName;

        /// <summary>
        /// Joins the brand short name, favourite name and a timestamp in the user's time zone with
        /// " - ", then strips characters not allowed in file names. It reads Favourite, so only the
        /// favourite paths call it.
        /// </summary>
        private String GetAttachmentBaseName() =>
            (BrandProvider.GetBrand().Core.ShortName + " - " + _subscription.Favourite.Name + " - " + GetCurrentDateTimeInIso8601()).WithoutInvalidFileNameChars();

        private String GetCurrentDateTimeInIso8601() =>
            SubscriptionHelper.GetDateTimeInSubscriptionUserTimeZone(DateTime.UtcNow, _subscription.User.TimeZoneInfo).ToUserReadableIso8601DateTimeString();

        /// <summary>
        /// Assembles the view model for the Subscription Handlebars template and returns the
        /// rendered HTML. queryResultHtml is set only by the HTML favourite path.
        /// </summary>
        private string CreateMessageBodyContent(bool isTest, string queryResultHtml = null)
        {
            // The last-built line applies only to favourites, because it describes the favourite's
            // database. Dashboards get an empty string.
            var lastBuiltText = EntityType == SubscriptionHelper.SubscriptionEntityType.Favourite
                ? GetDatabaseLastVerifiedText(_subscription.Favourite.Database)
                : String.Empty;

            // The FavouriteID check comes first, so Favourite is only dereferenced for favourite
            // subscriptions.
            var isAlert = _subscription.FavouriteID.HasValue && _subscription.Favourite.QueryXml.IsAlert();

            string alertIcon = null, alertValue = null, alertColour = null;
            if (isAlert)
            {
                // The FORCE option is requested here so the email shows a freshly fetched alert
                // value and status.
                var alertCacheManager = new AlertCacheManager(AppContext, Master, _subscription.Favourite, AlertCaches, ApplicationUser);

                var alertInfo = alertCacheManager.GetCachedAlertInfo(AlertCacheManager.CacheUpdateOptions.FORCE);
                alertIcon = "◉";
                alertValue = $"({alertInfo.Value})";
                // Each of the four known statuses maps to a colour. Any other status leaves
                // alertColour null, while the icon and value are still set.
                switch (alertInfo.Status)
                {
                    case "Red": alertColour = "#ee3402"; break;
                    case "Yellow": alertColour = "#fcb940"; break;
                    case "Green": alertColour = "#00a786"; break;
                    case "None": alertColour = "#0070aa"; break;
                }
            }

            var viewData = new
            {
                EntityType = EntityType.ToString(),
                Lang = Language.AsDictionary(),
                MessageTitle = GetEmailSubjectLine(),
                DefinitionItems = new
                {
                    Name = EntityName,
                    AlertIcon = alertIcon,
                    AlertValue = alertValue,
                    Url = GetEntityUrl(),
                    AlertColor = alertColour,
                    DescriptionArray = SubscriptionHelper.SplitDescriptionString(EntityDescription),
                    IsAlert = isAlert,
                },
                LastBuilt = lastBuiltText,
                FrequencyText = SubscriptionFrequencyTextGenerator.Generate(_subscription),
                UnsubscribeText =
                    new SubscriptionUnsubscribeHtmlGenerator(UnsubscribeTokenProducer).Generate(isTest,
                        AppContext.ApplicationUrl),
                QueryResultHtml = queryResultHtml
            };

            var template = Handlebars.Compile(EmailTemplates.Subscription);
            var result = template(viewData);
            return result;
        }

        /// <summary>
        /// Converts the raw query result into the table model used by every exporter. It is flagged
        /// as an export and keeps raw values. A default TableRequest means no paging or sorting
        /// options are passed.
        /// </summary>
        private TableResult ConstructTableResult(Dorlavex.Query.QueryResult queryResult, QueryXml queryXml) =>
            ConvertQueryResultToTableResult.ForQueryResult(new TableResultRequest(AppContext) {
                Master = Master,
                QueryXml = queryXml,
                QueryResult = queryResult,
                TableRequest = new TableRequest(),
                Database = _subscription.Favourite.Database,
                PopulateRawValues = true,
                IsExport = true,
            });

        /// <summary>
        /// The table is rebuilt here rather than passed in, so each workbook export does its own
        /// conversion.
        /// </summary>
        private IExporter CreateWorkbookExporter(
            Dorlavex.Query.QueryResult result,
            QueryXml queryXml,
            WorkbookExportFileType fileType,
            bool truncateParagraphPropertyValues = false)
        {
            var database = _subscription.Favourite.Database;

            var tableResult = ConstructTableResult(result, queryXml);

            // Counts distinct non-null column groups. For example, columns grouped A, A, B and
            // ungrouped give the keys A, B and null, so the count is 2. The group header row is
            // shown only when there is more than one group and the query is a finance query.
            int numGroups = tableResult.Columns.GroupBy(col => col.Group).Count(group => group.Key != null);

            var workbookExportOptions = new WorkbookExporterOptions
            {
                TruncateParagraphPropertyValues = truncateParagraphPropertyValues,
                ShowColumnGroupHeader = numGroups > 1 && queryXml.IsFinance()
            };

            return new WorkbookExporterFactory(AppContext.Master, AppContext.StatementsService).CreateExporter(tableResult, queryXml, database.ID, DatabaseMetadata, workbookExportOptions, fileType);
        }
        /// <summary>
        /// Uses the database's LastVerified time when present, otherwise
        /// DatabaseMetadata.LastBuilt. Either value is converted to the subscriber's time zone
        /// before being formatted into the localised sentence with the database display name.
        /// </summary>
        private String GetDatabaseLastVerifiedText(Models.Master.Database database)
        {
            var databaseLastVerifiedString = SubscriptionHelper.GetDateTimeInSubscriptionUserTimeZone(database.LastVerified?.UtcDateTime ?? DatabaseMetadata.LastBuilt.Value, _subscription.User.TimeZoneInfo).ToDorlavexDateTimeString();

            return String.Format(Language.SubscriptionEmail_DatabaseLastVerifiedText, database.DisplayName, databaseLastVerifiedString);
        }

        /// <summary>
        /// Returns null when no application URL is configured, so the template gets no link.
        /// Slashes are trimmed from both ends before the route is appended. For example, an app URL
        /// ending in "/" for favourite 12 gets "/Query/Favourite/12" appended with a single slash.
        /// </summary>
        private String GetEntityUrl()
        {
            var appUrl = AppContext.ApplicationUrl;

            if (String.IsNullOrWhiteSpace(appUrl))
            {
                return null;
            }

            switch (EntityType)
            {
                case SubscriptionHelper.SubscriptionEntityType.Favourite:
                    appUrl = appUrl.Trim('/') + $"/Query/Favourite/{_subscription.FavouriteID}";
                    break;
                case SubscriptionHelper.SubscriptionEntityType.Dashboard:
                    appUrl = appUrl.Trim('/') + $"/Dashboard/Index/{_subscription.DashboardID}";
                    break;
            }

            return appUrl;
        }

        /// <summary>
        /// This is the value returned to callers. AttachmentSizeInBytes is 0 when nothing is
        /// attached or the HTML exporter reports no size.
        /// </summary>
        public struct EmailMessage
        {
            public Decimal AttachmentSizeInBytes { get; set; }
            public SmtpMessage Message { get; set; }
        }
    }
}
