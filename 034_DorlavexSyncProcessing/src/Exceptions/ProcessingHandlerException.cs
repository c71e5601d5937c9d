using System;

namespace Dorlavex.Sync.Processing.Exceptions
{
    /// <summary>
    ///     Use to wrap all unexpected exception within processing event handler
    /// </summary>
    public class ProcessingHandlerException : Exception
    {
        /// <summary>
        /// The fixed message is shared by both constructors; the inner exception carries the
        /// detail.
        /// </summary>
        public const string MESSAGE = @"An exception occurred within sync processing handler.";

        public ProcessingHandlerException()
            : base(MESSAGE)
        {
        }

        public ProcessingHandlerException(Exception inner)
            : base(MESSAGE, inner)
        {
        }
    }
}
