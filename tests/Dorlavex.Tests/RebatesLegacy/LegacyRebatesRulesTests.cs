/*
 * Exercises the legacy rebate helpers directly, with no container:
 * CalculationContext.ValidateCalculationDate, RebateAuditHelper.BuildAuditModel and
 * TransactionHelper.ReplaceInvalidFileNameChars. Rule builds a rule header with one detail row.
 * That row's dates and bracket header carry the bracket period and calculation type under test.
 */
using System;
using Dorlavex.Rebates.Contexts;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorlavex.Tests.RebatesLegacy
{
    public class LegacyRebatesRulesTests
    {
        /// <summary>
        /// The bracket period ids this test passes for monthly and yearly brackets.
        /// </summary>
        private const byte Month = 1;
        private const byte Year = 2;

        private static RBTMasterHeader Rule(DateTime from, DateTime? to, byte bracketPeriod, byte calculationType = 0)
        {
            // The Code, R5, is what the audit model reports as Name.
            var rule = new RBTMasterHeader { ID = 5, Code = "R5", Type = 1, RBTSetup = new RBTSetup { ID = 1, Name = "P" } };
            rule.RBTMasterDetails.Add(new RBTMasterDetail
            {
                DateFrom = from,
                DateTo = to,
                RBTBracketHeader = new RBTBracketHeader { BracketPeriodID = bracketPeriod, CalculationTypeID = calculationType }
            });
            return rule;
        }

        /// <summary>
        /// The rule runs from 2023-01-01 to 2023-12-31. A range inside it is OK, one wholly before
        /// it is OutsidePeriod, and January 2023 to June 2024 is PeriodTooLong. A start or end
        /// beyond the rule gives a warning, and accepting warnings turns the early start into OK.
        /// </summary>
        [Theory]
        [InlineData("2023-02-01", "2023-03-31", false, CalculationValidationResult.OK)]
        [InlineData("2022-01-01", "2022-06-30", false, CalculationValidationResult.OutsidePeriod)]
        [InlineData("2023-01-01", "2024-06-01", false, CalculationValidationResult.PeriodTooLong)]
        [InlineData("2022-12-01", "2023-02-28", false, CalculationValidationResult.WarningInvalidTransactionStartDate)]
        [InlineData("2023-12-01", "2024-01-31", false, CalculationValidationResult.WarningInvalidTransactionEndDate)]
        [InlineData("2022-12-01", "2023-02-28", true, CalculationValidationResult.OK)]
        public void Calculation_dates_are_checked_against_the_rule_dates(string start, string end, bool acceptWarnings, CalculationValidationResult expected)
        {
            var rule = Rule(new DateTime(2023, 1, 1), new DateTime(2023, 12, 31), Month);
            var calculation = new Calculation { TransactionStartDate = DateTime.Parse(start), TransactionEndDate = DateTime.Parse(end) };

            // The lookup delegate returns null for any id.
            var result = CalculationContext.ValidateCalculationDate(calculation, rule, id => null, acceptWarnings);

            Assert.Equal(expected, result);
        }

        [Fact]
        public void A_yearly_bracket_rejects_a_calculation_crossing_into_the_next_cumulative_year()
        {
            // The rule is open-ended, yet June 2023 to January 2024 crosses into the next year. A
            // yearly bracket rejects that even though the span is only eight months.
            var rule = Rule(new DateTime(2023, 1, 1), null, Year);
            var calculation = new Calculation { TransactionStartDate = new DateTime(2023, 6, 1), TransactionEndDate = new DateTime(2024, 1, 31) };

            var result = CalculationContext.ValidateCalculationDate(calculation, rule, id => null);

            Assert.Equal(CalculationValidationResult.CalculationPeriodCanNotSpanMoreThan12MonthsIfCumulativePeriodIsYear, result);
        }

        [Theory]
        [InlineData(0, "ValueBasesAmount")]
        [InlineData(1, "BasedVolumePercentage")]
        public void The_audit_record_names_the_calculation_type(byte calculationTypeID, string expected)
        {
            // Only the calculation type id varies; 0 and 1 map to the names given in the inline
            // data.
            var rule = Rule(new DateTime(2023, 1, 1), null, Month, calculationTypeID);

            var audit = JObject.Parse(RebateAuditHelper.BuildAuditModel(rule));

            Assert.Equal(expected, (string)audit["CalculationType"]);
            Assert.Equal("R5", (string)audit["Name"]);
        }

        [Fact]
        public void An_export_file_name_loses_its_invalid_characters()
        {
            // Both the slash and the null character become underscores, and the extension is kept.
            Assert.Equal("a_b_c.csv", TransactionHelper.ReplaceInvalidFileNameChars("a/b\0c.csv"));
        }
    }
}
