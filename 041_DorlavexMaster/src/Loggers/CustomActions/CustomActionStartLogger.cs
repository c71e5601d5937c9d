/*
 * Writes a custom action start record as JSON at Info level to a logger named after the record
 * type, so logging rules can route these entries by that name.
 */
using NLog;
using Newtonsoft.Json;

namespace Dorlavex.Master.Loggers.CustomActions;

public static class CustomActionStartLogger
{
    static readonly ILogger Logger = LogManager.GetLogger(typeof(CustomActionStartLog).FullName);

    public static void Log(int customActionID, CustomActionTrigger trigger)
    {
        var value = CreateLog(customActionID, trigger);
        // Uses Json.NET's default settings, not the camelCase domain serializer.
        Logger.Info(JsonConvert.SerializeObject(value));
    }

    static CustomActionStartLog CreateLog(int customActionID, CustomActionTrigger trigger)
    {
        return new CustomActionStartLogBuilder()
            .WithCustomAction(customActionID)
            .WithTrigger(trigger)
            .Build();
    }
}
