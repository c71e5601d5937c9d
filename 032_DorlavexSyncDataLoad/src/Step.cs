/*
 * Base for named pipeline steps: Execute runs the subclass's StepImplementation inside a
 * LoggedAction labelled with Identifier and the step's log type, which is Debug unless a subclass
 * passes another.
 */
using Dorlavex.Sync.DataLoad.Logging;

namespace Dorlavex.Sync.DataLoad
{
    public abstract class Step : IStep
    {
        public abstract string Identifier { get; }

        protected abstract void StepImplementation();

        protected Step() : this(LogType.Debug) { }

        protected Step(LogType logType)
        {
            LogType = logType;
        }

        private LogType LogType { get; }

        public void Execute()
        {
            LoggedAction.Create(StepImplementation, Identifier, LogType).Execute();
        }
    }
}
