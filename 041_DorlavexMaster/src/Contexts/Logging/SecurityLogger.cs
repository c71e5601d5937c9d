/*
 * Writes security audit entries. SecurityLogger has one property per category. Each read of a
 * property calls the context provider and wraps the result, the clock and a fixed type label in a
 * SecurityTypeLogger. That logger turns each Error, Warning or Information call into a LogSecurity
 * model stamped with the current UTC time. It then hands the model to the context's Create method.
 */
using System;
using Shared.DateTimeProvider;
using Shared.Extensions;

namespace Dorlavex.Master.Contexts.Logging
{
    public class SecurityLogger : ISecurityLogger
    {
        public SecurityLogger(Func<ILogSecurityWriterContext> contextProvider, IDateTimeProvider dateTimeProvider)
        {
            ContextProvider = contextProvider;
            DateTimeProvider = dateTimeProvider;
        }

        private Func<ILogSecurityWriterContext> ContextProvider { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        /// <summary>
        /// This is a getter, not a cached field: every read of JWT or its siblings invokes the
        /// provider again and builds a new logger, so callers should not expect one shared
        /// instance.
        /// </summary>
        public ISecurityTypeLogger JWT => new SecurityTypeLogger(ContextProvider.Invoke(), DateTimeProvider, "JWT");

        public ISecurityTypeLogger PRIVILEGED_SIGN_IN => new SecurityTypeLogger(ContextProvider.Invoke(), DateTimeProvider, "PRIVILEGED SIGN IN");

        public ISecurityTypeLogger SAML => new SecurityTypeLogger(ContextProvider.Invoke(), DateTimeProvider, "SAML");

        public ISecurityTypeLogger LOGIN => new SecurityTypeLogger(ContextProvider.Invoke(), DateTimeProvider, "LOGIN");
    }

    public class SecurityTypeLogger : ISecurityTypeLogger
    {
        public SecurityTypeLogger(ILogSecurityWriterContext context, IDateTimeProvider dateTimeProvider, string type)
        {
            Context = context;
            Type = type;
            DateTimeProvider = dateTimeProvider;
        }

        private ILogSecurityWriterContext Context { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        private string Type { get; }

        public void Error(string message)
        {
            Context.Create(CreateModel("ERROR", message));
        }

        public void Error(string message, Exception exception)
        {
            // The exception text, including inner exceptions and the stack trace, comes first, and
            // the caller's message follows on a new line.
            var logMessage = $"{exception.GetMessage(includeInnerExceptions: true, includeStackTrace: true)}\n{message}";
            Context.Create(CreateModel("ERROR", logMessage));
        }

        public void Warning(string message)
        {
            Context.Create(CreateModel("WARNING", message));
        }

        public void Information(string message)
        {
            Context.Create(CreateModel("INFORMATION", message));
        }

        private Models.LogSecurity CreateModel(string level, string detail)
        {
            return new Models.LogSecurity
            {
                Type = Type,
                Level = level,
                Detail = detail,
                Moment = DateTimeProvider.GetDateTimeUtcNow()
            };
        }
    }
}
