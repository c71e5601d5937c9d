using NLog;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Util;

namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <summary>
    /// Decorator class that records the time taken to run an <see cref="IPreProcessingCheck"/> to generate it's <see cref="PreProcessingCheckResult"/>.
    /// </summary>
    internal class PreProcessingCheckStatisticsDecorator : IPreProcessingCheck
    {
        private readonly IPreProcessingCheck _decoratee;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public PreProcessingCheckStatisticsDecorator(IPreProcessingCheck decoratee)
        {
            _decoratee = decoratee;
        }

        /// <summary>
        /// Passes the arguments through unchanged and returns the decoratee's result; only the
        /// timing is added.
        /// </summary>
        public PreProcessingCheckResult GetResult(IProcessingTask message, int processingAttempt)
        {
            return TimingUtils.Time(Logger, () => _decoratee.GetResult(message, processingAttempt), "Completed pre-processing checks.");
        }
    }
}
