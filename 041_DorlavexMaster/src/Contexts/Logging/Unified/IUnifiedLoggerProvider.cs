/*
 * Creates an IUnifiedLogger from a given NLog ILogger instance.
 */
using NLog;

namespace Dorlavex.Master.Contexts.Logging.Unified
{
	public interface IUnifiedLoggerProvider
	{
		IUnifiedLogger Create(ILogger nlogInstance);
	}
}
