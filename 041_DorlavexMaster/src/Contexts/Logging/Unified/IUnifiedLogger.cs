/*
 * Logging contract offering a warning, an error, and an exception logged together with a message.
 */
using NLog;
using System;

namespace Dorlavex.Master.Contexts.Logging.Unified
{
	public interface IUnifiedLogger
	{
		void LogWarning(string message);
		void LogError(string message);
		void LogException(string message, Exception exception);
	}
}
