/*
 * Common contract for log records: a type tag, a structure object, and payload text.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{    
    public interface IEventLog
    {        
        TypeEnum GetLogType();

        ILogStructure LogStructure { get; }

        string PayloadToString();
    }
}
