/*
 * Checks EventBus dispatch. A handler subscribed for an event type also receives events of derived
 * types, and a non-generic IEventHandler can be subscribed for one chosen type. A throwing handler
 * either propagates its exception, or, when an error logger is given, is logged while the
 * remaining handlers still run. Recorder and AnyEventRecorder collect what they receive for the
 * assertions. RecordingErrorLogger records only the Log calls that take an exception and extra
 * detail.
 */
using System;
using System.Collections.Generic;
using Shared.EventBus;
using Shared.Logging.Logger.ApplicationErrors;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class EventBusTests
    {
        private class BaseEvent : IEvent { public string Name { get; set; } }
        private class DerivedEvent : BaseEvent { }
        private class OtherEvent : IEvent { }

        private class Recorder<T> : IEventHandler<T> where T : IEvent
        {
            public List<T> Handled { get; } = new List<T>();
            public void Handle(T event_) => Handled.Add(event_);
        }

        private class AnyEventRecorder : IEventHandler
        {
            public List<IEvent> Handled { get; } = new List<IEvent>();
            public void Handle(IEvent theEvent) => Handled.Add(theEvent);
        }

        /// <summary>
        /// Always throws, to test how failures are handled.
        /// </summary>
        private class Throwing : IEventHandler
        {
            public void Handle(IEvent theEvent) => throw new InvalidOperationException("boom");
        }

        private class RecordingErrorLogger : IApplicationErrorLogger
        {
            public List<(Exception, string)> Logged { get; } = new List<(Exception, string)>();
            public int? LogException(Exception exception, string type = "EXCEPTION", string url = null, string browser = null) => null;
            public int? LogError(string detail, string type = "ERROR", string url = null, string browser = null) => null;
            /// <summary>
            /// The two exception-plus-detail overloads record the call; the other members return
            /// null and record nothing.
            /// </summary>
            public int? Log(Exception exception, string additionalDetail, string url = null, string browser = null) { Logged.Add((exception, additionalDetail)); return 1; }
            public int? Log(string detail, string type = "ERROR", string url = null, string browser = null) => null;
            public void Log(Exception exception, string additionalDetail) => Logged.Add((exception, additionalDetail));
        }

        [Fact]
        public void Published_event_reaches_the_handlers_of_its_type_and_base_types_only()
        {
            var bus = new EventBus();
            var baseHandler = new Recorder<BaseEvent>();
            var anyHandler = new AnyEventRecorder();
            var otherHandler = new Recorder<OtherEvent>();
            // The event type is inferred from the handler as BaseEvent.
            bus.Subscribe(baseHandler);
            // The untyped handler is bound to DerivedEvent only.
            bus.Subscribe<DerivedEvent>(anyHandler);
            bus.Subscribe(otherHandler);

            bus.Notify(new DerivedEvent { Name = "d" });
            // Publish delivers too. baseHandler gets both events in order, anyHandler only the
            // derived one, and otherHandler none.
            bus.Publish(new BaseEvent { Name = "b" });

            Assert.Equal(new[] { "d", "b" }, baseHandler.Handled.ConvertAll(e => e.Name));
            Assert.Single(anyHandler.Handled);
            Assert.Empty(otherHandler.Handled);
        }

        [Fact]
        public void Handler_failure_propagates_without_an_error_logger()
        {
            var bus = new EventBus();
            bus.Subscribe<BaseEvent>(new Throwing());

            // Without a logger, the handler's exception reaches the caller of Notify.
            Assert.Throws<InvalidOperationException>(() => bus.Notify(new BaseEvent()));
        }

        [Fact]
        public void Handler_failure_is_logged_and_later_handlers_still_run_with_an_error_logger()
        {
            var logger = new RecordingErrorLogger();
            // With a logger, the exception is logged once and the handler subscribed after the
            // throwing one still runs.
            var bus = new EventBus(new Lazy<IApplicationErrorLogger>(() => logger));
            var after = new Recorder<BaseEvent>();
            bus.Subscribe<BaseEvent>(new Throwing());
            bus.Subscribe(after);

            bus.Notify(new BaseEvent());

            Assert.Single(logger.Logged);
            Assert.IsType<InvalidOperationException>(logger.Logged[0].Item1);
            Assert.Single(after.Handled);
        }
    }
}
