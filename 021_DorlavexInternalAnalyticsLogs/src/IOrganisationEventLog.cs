/*
 * Log contract for organisation records; it declares the same three members as IEventLog and adds
 * none.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{    
    public interface IOrganisationEventLog : IEventLog
    {        
        TypeEnum GetLogType();

        ILogStructure LogStructure { get; }

        string PayloadToString();
    }
}
