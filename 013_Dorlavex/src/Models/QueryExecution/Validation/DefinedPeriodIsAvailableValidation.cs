/*
 * Checks that a query's chosen defined period is one of the periods passed in, and throws with a
 * localised message when it is not. A null period list is refused at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorlavex.Models.Master;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    internal class DefinedPeriodIsAvailableValidation : IValidation
    {
        public DefinedPeriodIsAvailableValidation(IEnumerable<DefinedPeriod> availableDefinedPeriods)
        {
            this.AvailableDefinedPeriods = availableDefinedPeriods ?? throw new ArgumentNullException(nameof(availableDefinedPeriods));
        }

        IEnumerable<DefinedPeriod> AvailableDefinedPeriods { get; }

        public void ApplyTo(QueryXml queryXml)
        {
            // An ID of zero or less means no defined period and skips the check. For example, ID 7
            // checked against available IDs 3 and 5 throws, and ID 0 passes.
            if (queryXml.View.DefinedPeriodID > 0)
            {
                // The enumerable is read again on every call, so a lazy sequence is evaluated once
                // per validated query.
                if (!this.AvailableDefinedPeriods.Any(p => p.ID == queryXml.View.DefinedPeriodID))
                {
                    throw new Exception(MultiLingual.LanguageResources.Language.DefinedPeriodIsUnavailable);
                }
            }
        }
    }
}
