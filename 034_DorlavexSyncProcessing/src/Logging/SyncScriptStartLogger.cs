/*
 * Records a sync script start by building the log with SyncScriptStartLogBuilder, serializing it
 * to JSON and writing it at Info level. The logger is named after SyncScriptStartLog's full type
 * name, so logging configuration can route these entries by that name.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.Sync.Processing.Logging
{
    public static class SyncScriptStartLogger
    {
        /// <summary>
        /// Logger name comes from the record type, not from this class.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(SyncScriptStartLog).FullName);

        public static void Log(int syncScriptID, SyncScriptTrigger trigger)
        {
            var syncScriptStart = CreateLog(syncScriptID, trigger);
            var serialized = JsonConvert.SerializeObject(syncScriptStart);
            Logger.Info(serialized);
        }

        private static SyncScriptStartLog CreateLog(int syncScriptID, SyncScriptTrigger trigger)
        {
            return new SyncScriptStartLogBuilder()
                .WithSyncScriptID(syncScriptID)
                .WithTrigger(trigger)
                .Build();
        }
    }
}
