/*
 * Tests that CompositeLogger passes each call to every logger added to it. ListLogger records each
 * message behind its level name and expands format arguments with string.Format, so the assertions
 * see exactly what each logger received. SampleEvent is a plain object whose property names and
 * values are expected to appear in the text logged for it.
 */
using System.Collections.Generic;
using Shared.Logging.Logger;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class LoggerTests
    {
        private class ListLogger : ILogger
        {
            public List<string> Lines { get; } = new List<string>();
            public void Debug(string message) => Lines.Add("DEBUG " + message);
            public void Debug(string message, params object[] args) => Lines.Add("DEBUG " + string.Format(message, args));
            public void Info(string message) => Lines.Add("INFO " + message);
            public void Info(string message, params object[] args) => Lines.Add("INFO " + string.Format(message, args));
            public void Warn(string message) => Lines.Add("WARN " + message);
            public void Warn(string message, params object[] args) => Lines.Add("WARN " + string.Format(message, args));
            public void Error(string message) => Lines.Add("ERROR " + message);
            public void Error(string message, params object[] args) => Lines.Add("ERROR " + string.Format(message, args));
            public void Dispose() { }
        }

        private class SampleEvent
        {
            public string Url { get; set; }
            public int RemainingRetries { get; set; }
        }

        [Fact]
        public void Composite_logger_writes_to_every_logger_and_events_are_described_at_their_level()
        {
            var first = new ListLogger();
            var second = new ListLogger();
            var composite = new CompositeLogger();
            composite.AddLogger(first);
            composite.AddLogger(second);

            // An object logged at Warn is expected to arrive through the Warn method as its type
            // name followed by its properties in braces. The third argument is left at its default
            // value.
            composite.Log(new SampleEvent { Url = "http://127.0.0.1/api", RemainingRetries = 2 }, LogLevel.Warn, default);
            // The format arguments are expanded before the text reaches each logger, giving
            // "Synced 5 rows".
            composite.Info("Synced {0} rows", 5);

            Assert.Equal(new[] { "WARN SampleEvent { Url = http://127.0.0.1/api, RemainingRetries = 2 }", "INFO Synced 5 rows" }, first.Lines);
            // Comparing the second list with the first shows that both loggers got the same lines
            // in the same order.
            Assert.Equal(first.Lines, second.Lines);
        }
    }
}
