/*
 * Validates custom periods one at a time, each against every period seen before it, and reports
 * all failures together in one bulk exception rather than stopping at the first.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Helpers;

public class CustomPeriodsCollectionValidator
{
    public void Validate(IEnumerable<CustomPeriod> customPeriods)
    {
        var processedPeriods = new List<CustomPeriod>();
        var exceptions = new List<NotValidException>();
        var success = 0;
        var failure = 0;
        foreach (var customPeriod in customPeriods)
        {
            var exception =
                CustomPeriodValidator
                    .GetValidationException(customPeriod, processedPeriods);

            if (exception is null)
            {
                success++;
            }
            else
            {
                failure++;
                exceptions.Add(exception);
            }

            // Added even when invalid, so later periods are still checked against it.
            processedPeriods.Add(customPeriod);
        }

        if (failure == 0) return;

        var reports = exceptions.Select(ex => ex.Report).ToList();
        // Example: five periods with two failing give a success count of three and a failure count
        // of two.
        throw new BulkOperationException(reports, success, failure);
    }
}
