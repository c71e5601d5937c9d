/*
 * Writes analytics events through an NLog logger named "Metrics." plus the given name, so
 * MetricsLogger("Web") logs as "Metrics.Web". Each log method first sets type and either
 * organisationId or source on the logger's Properties, then writes the event's JSON, so those keys
 * are in place when Info or Error runs. Keys set by one call stay on the logger until a later call
 * overwrites them.
 */
using Newtonsoft.Json;
using NLog;
using System;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class MetricsLogger
    {
        public MetricsLogger(string name)
        {
            _MetricsLogger = LogManager.GetLogger("Metrics." + name);
        }

        Logger _MetricsLogger { get; }
        /// <summary>
        /// Builds fresh settings on each call and serializes the structure through the custom
        /// contract resolver.
        /// </summary>
        public static string PayloadToString(ILogStructure logEventStructure)
        {
            return JsonConvert.SerializeObject(logEventStructure, new JsonSerializerSettings
            {
                ContractResolver = new CamelCaseExceptDictionaryKeysResolver()
            });
        }

        public void LogEvent(IOrganisationEventLog userEvent, Guid orgId)
        {
            _MetricsLogger.Properties["type"] = userEvent.GetLogType();
            _MetricsLogger.Properties["organisationId"] = orgId;
            _MetricsLogger.Info(userEvent.PayloadToString());
        }

        public void LogNoOrganisationEvent(INoOrganisationEventLog userEvent)
        {
            _MetricsLogger.Properties["type"] = userEvent.GetLogType();
            _MetricsLogger.Properties["source"] = userEvent.GetSource();
            _MetricsLogger.Info(userEvent.PayloadToString());
        }

        public void LogError(string type, AppNameEnum appName, string errorMessage, string metadata)
        {
            // appName is passed as the text of its enum name.
            var appError = new AppError(type, appName.ToString(), errorMessage, metadata);
            _MetricsLogger.Properties["type"] = appError.GetLogType();
            _MetricsLogger.Properties["source"] = appError.GetSource();
            _MetricsLogger.Error(appError.PayloadToString());
        }
    }
}
