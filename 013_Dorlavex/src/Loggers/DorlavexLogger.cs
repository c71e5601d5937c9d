/*
 * Builds analytics events for user and request activity and sends each one to
 * AppContext.MetricsLogger, tagged with the organisation ID. The events cover REST endpoint hits,
 * subscription sends, logins, bookmark changes, dialog openings, financial database access and
 * exports, and user setting changes. Every public method passes TryAndSendEvent a lambda that
 * assembles its event. Because of this, an exception thrown while reading the request, querying
 * the master or cloud context, or parsing the user agent is reported through LogError and never
 * reaches the caller. User-agent strings are parsed with the UAParser default parser, either
 * inline into separate fields or through GetClientInfo into three summary strings.
 */
using Autofac;
using NLog;
using Dorlavex.Controllers;
using Dorlavex.Identity;
using Dorlavex.InternalAnalytics;
using Dorlavex.InternalAnalytics.Logs;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.QueryModels;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Http;
using Formatting = Newtonsoft.Json.Formatting;

namespace Dorlavex.Loggers
{
    public static class DorlavexLogger
    {
        public static void LogHitRestEndpoint(AppContext appContext, HttpRequest request)
        {
            // Records the URL, HTTP method, full request body and parsed user-agent details of a
            // REST call. A null UserAgent leaves clientInfo null, so the ?. chains below turn
            // every client field into null instead of throwing.
            TryAndSendEvent(appContext, InternalAnalytics.Logs.HitRestEndpoint.LogType, () => 
            {
                var userAgentParser = UAParser.Parser.GetDefault();
                var clientInfo = request.UserAgent != null ? userAgentParser.Parse(request.UserAgent) : null;
                string body;
                // The reader leaves request.InputStream open and its position is restored, so the
                // body can still be read later in the same request.
                var inputStream = request.InputStream;
                var originalPosition = inputStream.CanSeek ? inputStream.Position : 0;
                // Rewinding to zero captures the whole body even if earlier code in the request
                // already advanced the stream.
                if (inputStream.CanSeek) inputStream.Position = 0;
                // The arguments after the stream are the UTF-8 encoding, byte-order-mark detection
                // (a BOM in the body overrides UTF-8) and a 1024-byte buffer.
                using (var reader = new StreamReader(inputStream, Encoding.UTF8, true, 1024, true))
                {
                    body = reader.ReadToEnd();
                }
                if (inputStream.CanSeek) inputStream.Position = originalPosition;
                return new InternalAnalytics.Logs.HitRestEndpoint(
                    appContext.Username,
                    appContext.Subdomain,
                    request.Url.ToString(),
                    request.HttpMethod,
                    body,
                    clientInfo?.Device?.IsSpider.ToString(),
                    clientInfo?.Device?.Brand,
                    clientInfo?.Device?.Family,
                    clientInfo?.Device?.Model,
                    clientInfo?.OS?.Family,
                    clientInfo?.OS?.Major,
                    clientInfo?.OS?.Minor,
                    clientInfo?.OS?.Patch,
                    clientInfo?.OS?.PatchMinor,
                    clientInfo?.UA?.Family,
                    clientInfo?.UA?.Major,
                    clientInfo?.UA?.Minor,
                    clientInfo?.UA?.Patch,
                    clientInfo?.String
                    );
            });
        }

        public static void LogSubscriptionAttempt(AppContext appContext, Models.Subscriptions.SubscriptionSendResult result, Models.ISubscription subscription, bool isTest)
        {
            // Records the outcome, size and timings of one subscription send.
            TryAndSendEvent(appContext, SubscriptionAttemptLog.LogType, () =>
            {
                // A subscription with no Favourite is always logged as not an alert.
                var isAlert = false;
                if (subscription.Favourite != null) isAlert = subscription.Favourite.QueryXml.IsAlert();
                return new SubscriptionAttemptLog(
                    isTest ? "" : subscription.ID.ToString(),
                    subscription.FavouriteID?.ToString(),
                    subscription.Favourite?.Name,
                    subscription.UserID.ToString(),
                    subscription.Schedule?.Frequency,
                    isAlert.ToString(),
                    Math.Ceiling(result.AttachmentSizeInBytes / 1024m).ToString(),
                    result.SuccessfulSend ? "Success" : "Failure",
                    result.QueryTime.TotalSeconds.ToString("F4"),
                    result.TotalTime.TotalSeconds.ToString("F4"),
                    isTest.ToString(),
                    subscription.Type,
                    subscription.Schedule?.DayOfMonth.ToString(),
                    result.FailureType.ToString(),
                    dashboardName: subscription.Dashboard?.Name,
                    dashboardId: subscription.DashboardID?.ToString()
                    );
            });
        }

        public static void LogLogins(AppContext appContext, Guid token, HttpRequestBase request)
        {
            // Resolves the session for the token, then loads its user through WithoutAuth_GetByID.
            // Any failure in these lookups is caught by TryAndSendEvent and no login event is
            // sent.
            TryAndSendEvent(appContext, CoreLogin.LogType, () =>
            {
                var session = appContext.Master.Sessions.GetByID(token);
                var user = appContext.Master.Users.WithoutAuth_GetByID(session.UserID);
                var userAgentParser = UAParser.Parser.GetDefault();
                var clientInfo = request.UserAgent != null ? userAgentParser.Parse(request.UserAgent) : null;
                var coreLogin = new CoreLogin(
                        user.ID.ToString(),
                        user.Username,
                        appContext.Subdomain,
                        request.Url.ToString(),
                        null,
                        null,
                        clientInfo?.Device?.IsSpider.ToString(),
                        clientInfo?.Device?.Brand,
                        clientInfo?.Device?.Family,
                        clientInfo?.Device?.Model,
                        clientInfo?.OS?.Family,
                        clientInfo?.OS?.Major,
                        clientInfo?.OS?.Minor,
                        clientInfo?.OS?.Patch,
                        clientInfo?.OS?.PatchMinor,
                        clientInfo?.UA?.Family,
                        clientInfo?.UA?.Major,
                        clientInfo?.UA?.Minor,
                        clientInfo?.UA?.Patch,
                        clientInfo?.String,
                        session.ID.ToString(),
                        session.Start.ToIso8601DateTimeStringWithTimezone(),
                        session.End?.ToIso8601DateTimeStringWithTimezone(),
                        null,
                        null,
                        null
                        );
                // AccountId and ContactId are filled in only when Cloudy.Is is true. They are
                // written into the already built event by casting LogStructure to
                // CoreLoginStructure, so the event is complete before it is returned. The using
                // declaration disposes cloudContext when this block ends.
                if (Models.Master.Cloudy.Is)
                {
                    using var cloudContext = Models.Master.Cloudy.GetCloudContext();
                    // Both IDs are looked up or created: the account by licence name, then the
                    // contact by user ID within that account, so the account must be resolved
                    // first.
                    var accountId = cloudContext.Accounts.GetOrCreateIDByLicenceName(appContext.Master.LicenceSettings.Licence_Name);
                    var contactId = cloudContext.Contacts.GetOrCreateIDByUserIDInAccount(accountId, user.ID);
                    ((CoreLogin.CoreLoginStructure)coreLogin.LogStructure).AccountId = accountId.ToString();
                    ((CoreLogin.CoreLoginStructure)coreLogin.LogStructure).ContactId = contactId.ToString();

                }
                return coreLogin;
            });
        }

        /// <summary>
        /// Invokes the generator inside the try, so failures while building the event are handled
        /// the same way as failures while sending it.
        /// </summary>
        internal static void TryAndSendEvent<EVENT>(AppContext context, TypeEnum eventType, Func<EVENT> eventGenerator) where EVENT : IOrganisationEventLog
        {
            try
            {
                var sendingEvent = eventGenerator.Invoke();
                AppContext.MetricsLogger.LogEvent(sendingEvent, context.Master.Organisation.ID);
            }
            catch (Exception ex)
            {
                // The error entry carries the event type name, the full exception text and a JSON
                // array with one object holding the organisation ID, username and subdomain.
                // Context and Master are read through ?., so a null context yields null values in
                // that object.
                AppContext.MetricsLogger.LogError(eventType.ToString(), AppNameEnum.None, ex.ToString(), Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new { OrganisationID = context?.Master?.Organisation.ID, Username = context?.Username, Subdomain = context?.Subdomain } }));
            }
        }

        public static void BookmarkCreated(AppContext context, ApiController controllerInstance, IBookmarkContext bookmarkContext, string entityType)
        {
            // The action strings "CREATE" and "DELETE" are the only values SendBookmarkMetric
            // receives from this class.
            SendBookmarkMetric(context, controllerInstance, bookmarkContext, entityType, "CREATE");
        }

        public static void BookmarkDeleted(AppContext context, ApiController controllerInstance, IBookmarkContext bookmarkContext, string entityType)
        {
            SendBookmarkMetric(context, controllerInstance, bookmarkContext, entityType, "DELETE");
        }

        public static void ColumnBuilderDialogAccessed(AppContext context, string userAgent, string userGuid)
        {
            // Logs the opening time twice: as a UTC ISO-8601 string and as the same instant in the
            // user's timezone, in round-trip "o" format with the invariant culture. For example,
            // 12:00 UTC for a user at UTC+2 gives a local time of 14:00.
            TryAndSendEvent(context, ColumnBuilderDialogOpened.LogType, () =>
            {
                var (uagent, device, os) = GetClientInfo(userAgent);
                var timezone = Shared.Utilities.GetTimezoneInfo(context.Master.User.Timezone);
                return new ColumnBuilderDialogOpened(
                    new ColumnBuilderDialogOpened.ColumnBuilderDialogOpenedStructure()
                    {
                        Browser = uagent,
                        Device = device,
                        Os = os,
                        Timeopened = DateTime.UtcNow.ToIso8601DateTimeStringWithTimezone(),
                        Localtimeopened = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timezone).ToString("o", CultureInfo.InvariantCulture),
                        Userguid = userGuid
                    });
            });
        }


        public static void FinanceDatabaseAccessed(AppContext context, BaseController controllerInstance)
        {
            TryAndSendEvent(context, FinancialDatabaseAccess.LogType, () =>
            {
                // A missing user agent is replaced by an empty string before parsing.
                var (uagent, device, os) = GetClientInfo(controllerInstance.Request.UserAgent ?? "");
                var financialUser = context.Master.User;
                // The hashed username fills both UserId and Username, so this event holds no plain
                // username.
                var username = AnonymizeUsername(financialUser.Username);
                var timezone = Shared.Utilities.GetTimezoneInfo(financialUser.Timezone);
                return new FinancialDatabaseAccess(
                    new FinancialDatabaseAccess.FinancialDatabaseAccessStructure()
                    {
                        Browser = uagent,
                        Device = device,
                        Os = os,
                        Subdomain = context.Subdomain,
                        TimeOpened = DateTime.UtcNow.ToIso8601DateTimeStringWithTimezone(),
                        Localtimeopened = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timezone).ToString("o", CultureInfo.InvariantCulture),
                        UserId = username,
                        Username = username,
                    });
            });
        }

        public static void FinancialStatementExportedLog(AppContext context, string userAgent, string userGuid, IDictionary<string, object> details)
        {
            // Reads five required keys from details: exportType, statementType, columnCount,
            // rowCount and status. A missing key or a null value throws inside the generator, so
            // TryAndSendEvent logs an error instead of the event.
            TryAndSendEvent(context, FinancialStatementExported.LogType, () =>
            {
                return new FinancialStatementExported(
                    new FinancialStatementExported.FinancialStatementExportedStructure()
                    {
                        Exporttype = details["exportType"].ToString(),
                        Statementtype = details["statementType"].ToString(),
                        Columncount = details["columnCount"].ToString(),
                        Rowcount = details["rowCount"].ToString(),
                        Userguid = userGuid,
                        Status = details["status"].ToString()
                    });
            });
        }

        public static void VisualiseDialogOpen(AppContext context, string userAgent, string userGuid)
        {
            TryAndSendEvent(context, VisualiseDialogOpened.LogType, () =>
            {
                // The userGuid argument is stored in both Userid and Username.
                var (uagent, device, os) = GetClientInfo(userAgent);
                var timezone = Shared.Utilities.GetTimezoneInfo(context.Master.User.Timezone);
                return new VisualiseDialogOpened(
                    new VisualiseDialogOpened.VisualiseDialogOpenedStructure()
                    {
                        Browser = uagent,
                        Device = device,
                        Os = os,
                        Subdomain = context.Subdomain,
                        Timeopened = DateTime.UtcNow.ToIso8601DateTimeStringWithTimezone(),
                        Localtimeopened = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timezone).ToString("o", CultureInfo.InvariantCulture),
                        Userid = userGuid,
                        Username = userGuid
                    });
            });
        }

        public static void LogUserSettingChange(AppContext context, string settingName, string settingValue, UAParser.ClientInfo rawClientInfo)
        {
            TryAndSendEvent(context, UserSettings.LogType, () =>
            {
                // Unlike the other events, this one takes client information that the caller has
                // already parsed.
                var clientInfo = new CurrentRequestClientInformation(rawClientInfo);
                return new UserSettings(
                    new UserSettings.UserSettingsStructure()
                    {
                        UserSettingName = settingName,
                        UserSettingValue = settingValue,
                        Browser = clientInfo.Browser,
                        Device = clientInfo.Device,
                        Os = clientInfo.OS,
                        Subdomain = context.Subdomain,
                        UserType = context.Master.Profiles.FindEntityById(context.Master.User.ProfileID.GetValueOrDefault())?.Name
                    });
            });
        }

        /// <summary>
        /// Reduces parsed client information to three strings, using the ToString of the UA, Device
        /// and OS parts. A missing part gives null.
        /// </summary>
        private class CurrentRequestClientInformation
        {
            public CurrentRequestClientInformation(UAParser.ClientInfo parsedClientInfo)
            {
                Browser = parsedClientInfo.UA?.ToString();
                Device = parsedClientInfo.Device?.ToString();
                OS = parsedClientInfo.OS?.ToString();
            }

            public string Browser { get; set; }
            public string OS { get; set; }
            public string Device { get; set; }
        }

        private static void SendBookmarkMetric(AppContext context, ApiController controllerInstance, IBookmarkContext bookmarkContext, string entityType, string action)
        {
            TryAndSendEvent(context, Bookmark.LogType, () =>
            {
                var userId = context.Master.User.ID;
                // The user agent comes from the Web API request's header collection, and an absent
                // header becomes an empty string.
                var userAgent = controllerInstance.Request.Headers.UserAgent?.ToString() ?? "";
                // The count is the total number of bookmarks that GetAllBookmarks returns at the
                // moment of logging.
                var count = bookmarkContext.GetAllBookmarks().Count();
                var (uagent, device, os) = GetClientInfo(userAgent);
                return new Bookmark(
                    new Bookmark.BookmarkStructure()
                    {
                        EntityType = entityType,
                        TotalBookmarkCount = count.ToString(),
                        Browser = uagent,
                        Device = device,
                        Os = os,
                        UserId = userId.ToString(),
                        Subdomain = context.Subdomain,
                        Action = action
                    }
                );
            });
        }

        /// <summary>
        /// Parses a raw user-agent string with the default parser and returns the browser, device
        /// and OS summaries as a tuple.
        /// </summary>
        private static (string uagent, string device, string os) GetClientInfo(string userAgent)
        {
            var userAgentParser = UAParser.Parser.GetDefault();
            var clientInfo = userAgentParser.Parse(userAgent);
            var clientInformation = new CurrentRequestClientInformation(clientInfo);
            return (clientInformation.Browser, clientInformation.Device, clientInformation.OS);
        }

        private static string AnonymizeUsername(string username)
        {
            // this can be anything, as long as it is not shared amongst multiple systems
            var salt = "<anonymization-salt>";
            // The salt is appended to the username before hashing. The same username therefore
            // always maps to the same value, so one user's events can be correlated without
            // storing the name. A null username concatenates to the salt alone and hashes the same
            // as an empty one.
            var inputBytes = Encoding.UTF8.GetBytes(username + salt);
            var algorithm = HashAlgorithm.Create("SHA256");
            // SHA-256 yields 32 bytes, so the returned Base64 string is always 44 characters long.
            var hashedInput = algorithm.ComputeHash(inputBytes);
            algorithm.Clear();
            return Convert.ToBase64String(hashedInput);
        }
    }
}
