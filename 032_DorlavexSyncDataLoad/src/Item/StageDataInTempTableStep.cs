/*
 * Wraps a caller-supplied action as a pipeline step, so that staging data into a temp table runs
 * in sequence with the other steps.
 */
using System;
using Dorlavex.Sync.DataLoad.Logging;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.DataLoad.Item
{
    /// <summary>Execute the supplied action, which should add data into a staging table.</summary>
    public class StageDataInTempTableStep : Step
    {
        /// <summary>
        /// This passes LogType.Info to the base Step, whereas the other steps shown use the
        /// parameterless base constructor.
        /// </summary>
        public StageDataInTempTableStep(Action stageDataAction)
            : base(LogType.Info)
        {
            StageDataAction = stageDataAction;
        }

        public override string Identifier { get { return "StageDataInTempTableStep"; } }

        private Action StageDataAction { get; }

        protected override void StepImplementation()
        {
            // Any exception thrown by the action leaves StepImplementation unchanged.
            StageDataAction();
        }
    }
}
