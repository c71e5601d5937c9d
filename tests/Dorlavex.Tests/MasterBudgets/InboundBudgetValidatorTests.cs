using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.BFP.Models.Validators;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.MasterBudgets
{
    /// <summary>
    /// A budget submitted from outside is checked before it is stored; every problem comes back as a
    /// message of one NotValidException.
    /// </summary>
    public class InboundBudgetValidatorTests
    {
        [Fact]
        public void A_budget_without_a_dimensions_list_is_reported_not_thrown_over()
        {
            var budget = new Budget(null, 3, Guid.NewGuid(), null, "Forecast 2025", null, new List<BudgetMeasure>(),
                BudgetPeriodType.Month, null, false, false);

            var exception = Assert.Throws<NotValidException>(() => new InboundBudgetValidator().ValidateAndThrow(budget));

            Assert.Contains(exception.Reports.SelectMany(r => r.Messages), m => m.Property == nameof(Budget.Dimensions));
        }
    }
}
