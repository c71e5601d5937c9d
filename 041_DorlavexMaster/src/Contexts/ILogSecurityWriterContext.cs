/*
 * Declares the single write operation for security logs: creating one entry.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface ILogSecurityWriterContext
    {
        void Create( LogSecurity model );
    }
}
