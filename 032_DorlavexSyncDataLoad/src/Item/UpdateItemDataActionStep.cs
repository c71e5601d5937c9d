/*
 * Adapts an arbitrary callback into a Step that logs at Info level; the callback gets no
 * arguments, returns nothing, and runs when the step's implementation is invoked.
 */
using Dorlavex.Sync.DataLoad.Logging;
using System;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class UpdateItemDataActionStep : Step
    {
        public UpdateItemDataActionStep(Action updateItemDataAction) : base(LogType.Info)
        {
            UpdateItemDataAction = updateItemDataAction;
        }

        public override string Identifier => "UpdateItemDataActionStep";

        private Action UpdateItemDataAction { get; }

        protected override void StepImplementation()
        {
            UpdateItemDataAction.Invoke();
        }
    }
}
