/*
 * Records an application error as an APP_ERROR log entry whose source label is the fixed Source
 * value. The attempted type, app name, error and metadata are all free text, and PayloadToString
 * hands the structure to MetricsLogger unchanged.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class AppError : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.APP_ERROR;
        public static string Source = "Internal";
        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        public AppError(AppErrorStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Any argument left out stays null, so new AppError(error: text) carries only the error
        /// text.
        /// </summary>
        public AppError(
            string attemptedType = null, 
            string appName = null, 
            string error = null, 
            string metadata = null)
        {
            LogStructure = new AppErrorStructure()
            {
                AttemptedType = attemptedType,
                AppName = appName,
                Error = error,
                Metadata = metadata
            };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        public class AppErrorStructure : ILogStructure
        {
            public string AttemptedType { get; set; }
            public string AppName { get; set; }
            public string Error { get; set; }
            public string Metadata { get; set; }
        }
    }
}
