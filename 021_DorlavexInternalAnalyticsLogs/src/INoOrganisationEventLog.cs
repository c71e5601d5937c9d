/*
 * Log contract extended with GetSource, which names where a record came from; its other three
 * members repeat those of IEventLog.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{    
    public interface INoOrganisationEventLog : IEventLog
    {                
        TypeEnum GetLogType();

        string GetSource();

        ILogStructure LogStructure { get; }

        string PayloadToString();
    }
}
