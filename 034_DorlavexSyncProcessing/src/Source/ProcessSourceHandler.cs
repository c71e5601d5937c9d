/*
 * Handles a ProcessSourceCommand by loading the source, asking the step factory for its steps and
 * running them in order. Before each step it checks the short-circuit evaluator against the
 * optional source log ID.
 */
using Dorlavex.Sync.Entities;
using System.Data.Entity;
using Dorlavex.Sync.Processing.Source.Steps;
using System.Diagnostics;
using Shared.CQS;
using Dorlavex.Sync.DataLoad;
using NLog;

namespace Dorlavex.Sync.Processing.Source
{
    public class ProcessSourceHandler : ICommandHandler<ProcessSourceCommand>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ProcessSourceHandler(
            IDbSet<EFSource> sources,
            IStepFactory stepFactory,
            ShortCircuitEvaluator shortCircuitEvaluator
        )
        {
            Sources = sources;
            StepFactory = stepFactory;
            ShortCircuitEvaluator = shortCircuitEvaluator;
        }

        private IDbSet<EFSource> Sources { get; }

        private IStepFactory StepFactory { get; }

        private ShortCircuitEvaluator ShortCircuitEvaluator { get; }

        public void Handle(ProcessSourceCommand command)
        {
            var sourceID = command.SourceID;
            var sourceLogID = command.SourceLogID;
            Logger.Info("About to start processing of Sync Source: {sourceID}", sourceID);

            var sw = Stopwatch.StartNew();
            // Find returns null for an unknown ID; that null is then passed to the step factory
            // and later read for its Name.
            var source = Sources.Find(sourceID);

            foreach (var step in StepFactory.CreateSteps(source, Sources))
            {
                // The check runs before every step, including the first. Once it trips, the
                // remaining steps are skipped and the completion message is not logged.
                if (ShortCircuitEvaluator.HasTripped(sourceLogID))
                    return;

                step.Execute();
            }

            Logger.Info("Source {sourceName} processed in {elapsed}.", source.Name, sw.Elapsed);
        }
    }
}
