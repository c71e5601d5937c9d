/*
 * Records application errors as rows in the Master database's LogError table and returns the new
 * row's identity. Every public overload builds a message and a fallback delegate and passes them
 * to LogInternal. If the database write fails for any reason, the fallback writes to the system
 * event log under the brand's short name, and errors in the fallback are swallowed. In that case
 * the caller gets null, so no overload lets a logging failure escape from LogInternal.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Dorlavex.Branding;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Helpers.Logging;
using Shared.App;
using Shared.App.Session;
using Shared.Cache;
using Shared.Extensions;
using Shared.Logging;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers;
/// <summary>
/// Implementation of <see cref="IApplicationErrorLogger"/> that writes to <code>LogError</code> in the Master database.
/// </summary>
public class LogErrorLogger : IApplicationErrorLogger
{
    /// <summary>
    /// Wraps the event-log write each overload prepares, and is invoked only after the database
    /// insert has failed.
    /// </summary>
    private delegate void FallbackLogging();

    public LogErrorLogger(
        IMasterSqlConnectionFactory wrappedSqlConnectionFactory,
        IUsernameProvider usernameProvider,
        ISystemEventLogEntryWriter systemEventLogEntryWriter)
    {
        WrappedSqlConnectionFactory = wrappedSqlConnectionFactory;
        UsernameProvider = usernameProvider;
        SystemEventLogEntryWriter = systemEventLogEntryWriter;
    }

    private const int HOSTNAME_LENGTH_LIMIT = 100;
    /// <summary>
    /// Computed once per type from the constant brand and used as the event-log source by both
    /// fallback paths.
    /// </summary>
    private static readonly string s_eventLogSource = new ConstantBrandProvider().GetBrand().Core.ShortName;

    private IMasterSqlConnectionFactory WrappedSqlConnectionFactory { get; }
    private IUsernameProvider UsernameProvider { get; }
    private ISystemEventLogEntryWriter SystemEventLogEntryWriter { get; }

    public int? LogException(Exception exception, string type = "EXCEPTION", string url = null, string browser = null)
    {
        // This goes through the string overload, so its fallback writes the formatted message text
        // rather than passing the exception object.
        return Log(exception.GetMessage(true, true), type, url, browser);
    }

    public int? LogError(string detail, string type = "ERROR", string url = null, string browser = null)
    {
        return Log(detail, type, url, browser);
    }

    public int? Log(Exception exception, string additionalDetail, string url = null, string browser = null)
    {
        var message = exception.GetMessage(true, true);

        // The extra detail is put on its own line ahead of the exception text in the database row.
        // The fallback receives the exception and the detail separately.
        if (!string.IsNullOrWhiteSpace(additionalDetail))
            message = additionalDetail + Environment.NewLine + message;

        return LogInternal(
            message,
            () => LogExceptionToWindowsEventLog(exception, additionalDetail),
            "EXCEPTION",
            url,
            browser);
    }

    public int? Log(string detail, string type = "ERROR", string url = null, string browser = null)
    {
        return LogInternal(
            detail,
            () => LogToWindowsEventLog(type, url, browser, detail),
            type,
            url,
            browser);
    }

    /// <summary>
    /// Same as the overload above, but the returned row id is discarded.
    /// </summary>
    public void Log(Exception exception, string additionalDetail)
    {
        Log(exception, additionalDetail, null, null);
    }

    private string GetTrimmedStringOrNull(string toTrim)
    {
        return toTrim?.Trim();
    }

    private void LogExceptionToWindowsEventLog(Exception exception, string detail)
    {
        exception.Log(s_eventLogSource, detail);
    }

    private int? LogInternal(string detail, FallbackLogging fallbackLogging, string type, string url, string browser)
    {
        try
        {
            // A new connection is opened for each entry and disposed when this block exits,
            // including when the insert throws.
            using var connection = WrappedSqlConnectionFactory.CreateSqlConnection();
            connection.Open();

            // The server supplies Moment with getutcdate(), and @@identity returns the inserted
            // row's id. The username is trimmed, and any null value is sent as DBNull.
            return connection.Integer(
                @"
                        insert into [LogError] ([Moment], [Type], [Username], [Detail], [URL], [Browser], [Hostname])
                        values (getutcdate(), @type, @username, @detail, @url, @browser, @hostname);

                        select convert(int, @@identity);
                    ",
                new SqlParameter("@type", type),
                new SqlParameter("@username", (object)GetTrimmedStringOrNull(UsernameProvider.Username) ?? DBNull.Value),
                new SqlParameter("@detail", detail),
                new SqlParameter("@url", (object)url ?? DBNull.Value),
                new SqlParameter("@browser", (object)browser ?? DBNull.Value),
                new SqlParameter("@hostname", (object)RetrieveHostname() ?? DBNull.Value)
            );
        }
        catch (Exception)
        {
            // The nested try keeps a failing fallback from throwing out of the logger.
            try
            {
                fallbackLogging();
            }
            catch (Exception)
            {
            }
        }

        // This is reached only when the insert threw, so a null result means the entry is not in
        // LogError.
        return null;
    }

    private void LogToWindowsEventLog(string type, string url, string browser, string detail)
    {
        var bld = new StringBuilder();
        bld.AppendLine("TYPE: " + type);
        // Empty or whitespace fields are left out of the event-log text, but the type line and the
        // detail are always written.
        if (!string.IsNullOrWhiteSpace(UsernameProvider.Username))
            bld.AppendLine("USERNAME: " + UsernameProvider.Username);
        if (!string.IsNullOrWhiteSpace(url))
            bld.AppendLine("URL: " + url);
        if (!string.IsNullOrWhiteSpace(browser))
            bld.AppendLine("BROWSER: " + browser);
        bld.AppendLine(detail);

        SystemEventLogEntryWriter.WriteError(s_eventLogSource, bld.ToString());
    }

    private string RetrieveHostname()
    {
        try
        {
            // The machine name is cut to HOSTNAME_LENGTH_LIMIT (100) characters. Any exception
            // while reading it gives null, which is then stored as DBNull.
            return Environment.MachineName?.Truncate(HOSTNAME_LENGTH_LIMIT, false);
        }
        catch (Exception)
        {
        }
        return null;
    }
}
