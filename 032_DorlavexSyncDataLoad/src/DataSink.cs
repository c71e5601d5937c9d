/*
 * Runs a prepared sequence of load steps for one session, checking before each step whether the
 * sync should stop. Finishing every step stamps the session's end time. Stopping early returns
 * quietly, leaving completed steps in place and no end time. Any failure reaches the caller as a
 * DataLoadException tagged with the item's ID and name.
 */
using System;
using System.Collections.Generic;
using NLog;
using Dorlavex.Sync.DataLoad.Item;

namespace Dorlavex.Sync.DataLoad
{
    internal class DataSink
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DataSink(DataLoadSession session, IEnumerable<IStep> loadSteps)
        {
            this.Session = session;
            this.LoadSteps = loadSteps;
        }

        private DataLoadSession Session { get; }

        private IEnumerable<IStep> LoadSteps { get; }

        /// <summary>
        /// Executes the load steps that move the staged data into the item table.
        /// </summary>
        /// <param name="shortCircuitEvaluator">Mechanism for determining whether sync is to be cancelled</param>
        public void TransferFromStaged(ShortCircuitEvaluator shortCircuitEvaluator)
        {
            var (itemId, itemName) = this.Session.GetItemDetails();

            try
            {
                foreach (var loadStep in this.LoadSteps)
                {
                    // The check runs before each step, so a trip during a step only takes effect
                    // at the next one.
                    if (shortCircuitEvaluator.HasTripped(this.Session.ItemLogId))
                    {
                        Logger.Info(
                            "Item {itemName} processing aborted in {elapsed} due {itemLog} is not in status {status}.",
                            itemName.Value,
                            this.Session.Elapsed,
                            "EFItemLog",
                            "Syncing");

                        return;
                    }

                    loadStep.Execute();
                }

                this.Session.TrackDataLoadedInItemTable();
            }
            catch (DataLoadException dle)
            {
                // An existing DataLoadException, including its subclasses, is enriched in place
                // and rethrown with its original stack trace. Other exceptions are wrapped with
                // the default message.
                dle.Enrich(itemId, itemName);
                throw;
            }
            catch (Exception exception)
            {
                throw new DataLoadException(exception).Enrich(itemId, itemName);
            }
        }
    }
}
