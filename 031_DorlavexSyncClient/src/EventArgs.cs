/*
 * Small EventArgs wrappers, each holding one public field set by its constructor. They carry
 * dates, percentages, exceptions, indexes, messages and callbacks through the sync events.
 */
using System;

namespace Dorlavex.Sync.Client
{
    public class DateTimeArg : EventArgs
    {
        /// <summary>
        /// May be null; the service-unavailable notification passes the time the service became
        /// unavailable, which the event may leave unset.
        /// </summary>
        public DateTime? Value;

        public DateTimeArg(DateTime? value)
        {
            Value = value;
        }
    }

    public class DoubleArg : EventArgs
    {
        public double Value;

        public DoubleArg(double value)
        {
            Value = value;
        }
    }

    public class ExceptionArg : EventArgs
    {
        public Exception Value;

        public ExceptionArg(Exception value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Pairs a message with an action to run; both are stored as given.
    /// </summary>
    public class MessageAndCallbackArgs : EventArgs
    {
        public Action Callback;
        public string Message;

        public MessageAndCallbackArgs(string message, Action callback)
        {
            Message = message;
            Callback = callback;
        }
    }

    public class NullableIntArg : EventArgs
    {
        public int? Value;

        public NullableIntArg(int? value)
        {
            Value = value;
        }
    }

    public class NullableIntPairArg : EventArgs
    {
        /// <summary>
        /// Holds (current, total) item indexes; DataSourceSyncer stores the second value and
        /// forwards the first.
        /// </summary>
        public (int?, int?) Value;

        public NullableIntPairArg((int?, int?) value)
        {
            Value = value;
        }
    }

    public class StringArg : EventArgs
    {
        public string Value;

        public StringArg(string value)
        {
            Value = value;
        }
    }
}
