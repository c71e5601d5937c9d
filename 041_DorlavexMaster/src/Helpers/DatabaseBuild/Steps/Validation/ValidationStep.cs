/*
 * Groups the pre-build validation: it runs CustomPeriodValidationStep with the same builder,
 * logger and cancel check, so any failure there propagates out of this step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.Validation
{
    [ExcludeFromCodeCoverage]
    internal class ValidationStep : AbstractBuildStep
    {
        public ValidationStep(
            IDatabaseBuilder databaseBuilder,
            IBuildLogger logs = null,
            Action checkAndThrowToCancel = null) : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        protected override void ExecuteStepImplementation()
        {
            var validator = new CustomPeriodValidationStep(DatabaseBuilder, DefaultLogs, CheckAndThrowToCancel);
            validator.Execute();
        }
    }
}
