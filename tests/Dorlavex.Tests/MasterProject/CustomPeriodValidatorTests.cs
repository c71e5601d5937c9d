using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.MasterProject
{
    /// <summary>
    /// A custom period must end after it starts, must not share its name with another period, and
    /// must not equal, contain or sit inside another; a period being edited is not compared with
    /// itself. A collection is checked period by period against the ones before it.
    /// </summary>
    public class CustomPeriodValidatorTests
    {
        private static CustomPeriod Period(int id, string name, string start, string end) =>
            new CustomPeriod { ID = id, Name = name, StartAt = DateTime.Parse(start), EndAt = DateTime.Parse(end) };

        private static readonly CustomPeriod[] Existing =
        {
            Period(1, "P1", "2024-01-01", "2024-01-31"),
            Period(2, "P2", "2024-02-01", "2024-02-29"),
        };

        [Fact]
        public void A_period_that_fits_passes()
        {
            Assert.Null(CustomPeriodValidator.GetValidationException(Period(0, "P3", "2024-03-01", "2024-03-31"), Existing));
        }

        [Theory]
        [InlineData("P1", "2024-03-01", "2024-03-31", "Name")]                // name taken
        [InlineData("P3", "2024-03-31", "2024-03-01", "EndAt")]               // ends before it starts
        [InlineData("P3", "2024-01-01", "2024-01-31", null)]                  // equals P1
        [InlineData("P3", "2023-12-01", "2024-02-15", null)]                  // contains P1
        [InlineData("P3", "2024-02-05", "2024-02-10", null)]                  // inside P2
        public void A_broken_rule_is_reported(string name, string start, string end, string property)
        {
            var exception = Assert.Throws<NotValidException>(() => CustomPeriodValidator.Validate(Period(0, name, start, end), Existing));

            var message = Assert.Single(exception.Report.Messages);
            Assert.Equal(property, message.Property);
            Assert.Equal(name, exception.Report.Name);
        }

        [Fact]
        public void An_edited_period_is_not_compared_with_itself()
        {
            Assert.Null(CustomPeriodValidator.GetValidationException(Period(1, "P1", "2024-01-01", "2024-01-20"), Existing));
        }

        [Fact]
        public void A_collection_reports_each_failing_period_against_the_ones_before_it()
        {
            var periods = new[]
            {
                Period(0, "A", "2024-01-01", "2024-01-31"),
                Period(0, "B", "2024-01-05", "2024-01-10"),
                Period(0, "A", "2024-03-01", "2024-03-31"),
                Period(0, "C", "2024-04-01", "2024-04-30"),
            };

            var exception = Assert.Throws<BulkOperationException>(() => new CustomPeriodsCollectionValidator().Validate(periods));

            Assert.Equal(new[] { "B", "A" }, exception.Reports.Select(r => r.Name));
        }
    }
}
