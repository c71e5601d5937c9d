/*
 * Sends each log call to two sinks, an NLog logger and an ILogContext, both fixed at construction.
 * Warnings and errors go to the context's general log with the level text "ERROR". The two audit
 * methods write to the context's audit logs instead, and they attach username and subdomain scope
 * properties only to the NLog entry.
 */
using Dorlavex.Cloud.Contexts;

using Shared.Extensions;

using NLog;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Loggers.Unified
{
    public class UnifiedLogger : IUnifiedLogger
    {
        internal UnifiedLogger(ILogger nLogSink, ILogContext logContextSink)
        {
            NLogSink      = nLogSink;
            LogContextSink = logContextSink;
        }

        private ILogger NLogSink { get; }

        private ILogContext LogContextSink { get; }

        public void LogWarning(string component, string message)
        {
            NLogSink.Warn(message);
            LogContextSink.WriteLog(component, "ERROR", message);
        }

        public void LogError(string component, string message, Exception exception = null)
        {
            NLogSink.Error(exception, message);
            // With no exception the interpolation renders null as empty, so the context text is
            // the message followed by two newlines.
            LogContextSink.WriteLog(component, "ERROR", $"{message}\n\n{exception?.GetMessage(true, true)}");
        }

        public void LogAuditInfo(
            string  component,
            string  message,
            string? organisation = null,
            string? username     = null
        )
        {
            // A null organisation or username becomes "-". The scope is disposed before the
            // context write, so the properties apply only to the NLog entry.
            using (NLog.ScopeContext.PushProperties(new Dictionary<string, object?>
            {
                { "username", username ?? "-" }, { "subdomain", organisation ?? "-" },
            }.ToList()))
            {
                NLogSink.Info(message);
            }

            LogContextSink.WriteAuditLog(message, component);
        }

        public void LogOrganisationAuditInfo(string component, string message, string organisation, string username)
        {
            using (NLog.ScopeContext.PushProperties(new Dictionary<string, object?>
            {
                { "username", username }, { "subdomain", organisation },
            }.ToList()))
            {
                NLogSink.Info(message);
            }

            LogContextSink.WriteOrganisationAuditLog(message, component, organisation);
        }
    }
}
