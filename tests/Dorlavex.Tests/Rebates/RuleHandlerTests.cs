/*
 * Drives the rebate rule command handlers end to end. Each test resolves ICreateRules,
 * IPatchRules, ISetBracketsOnRule or ISetGroupsOnRule from a container built over one
 * InMemoryRebates store, sends a command, and then checks both the returned result and the rows
 * left in the store. Rules start from NewRule, a builder already filled with valid values, so each
 * test changes only the field it is about. Creation results hold one error list per input rule, at
 * the same index as that rule. A failing creation returns no rules. xUnit makes a new class
 * instance for each test, so every test gets its own store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.Entities;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// Creating, patching and bracket-setting through the domain handlers as the container joins
    /// them, over in-memory repositories.
    /// </summary>
    public class RuleHandlerTests
    {
        /// <summary>
        /// One store per test instance. Handler&lt;T&gt; builds every container over it, so rows
        /// seeded here are what the handlers see, and what they write can be read back here.
        /// </summary>
        private readonly InMemoryRebates _db = new();

        /// <summary>
        /// The inline data uses doubles because attribute arguments cannot be decimal; they are
        /// cast to decimal? when the bracket is built. Percentage and FixedAmountPlusPercentage
        /// fail without Percentage, while FixedValue, Tiered and AsProgressive fail without
        /// FixedAmount.
        /// </summary>
        [Theory]
        [InlineData(BracketCalculationMethod.Percentage, 2.5, null, null)]
        [InlineData(BracketCalculationMethod.Percentage, null, 100.0, ErrorCode.REQUIRED_FOR_PERCENTAGE_BRACKETS)]
        [InlineData(BracketCalculationMethod.FixedAmountPlusPercentage, 2.5, 100.0, null)]
        [InlineData(BracketCalculationMethod.FixedAmountPlusPercentage, null, 100.0, ErrorCode.REQUIRED_FOR_PERCENTAGE_BRACKETS)]
        [InlineData(BracketCalculationMethod.FixedAmount, null, 100.0, null)]
        [InlineData(BracketCalculationMethod.FixedValue, null, 100.0, null)]
        [InlineData(BracketCalculationMethod.FixedValue, 2.5, null, ErrorCode.REQUIRED_FOR_FIXED_AMOUNT_BRACKETS)]
        [InlineData(BracketCalculationMethod.Tiered, null, 100.0, null)]
        [InlineData(BracketCalculationMethod.Tiered, 2.5, null, ErrorCode.REQUIRED_FOR_FIXED_AMOUNT_BRACKETS)]
        [InlineData(BracketCalculationMethod.AsProgressive, null, 100.0, null)]
        [InlineData(BracketCalculationMethod.AsProgressive, 2.5, null, ErrorCode.REQUIRED_FOR_FIXED_AMOUNT_BRACKETS)]
        public async Task Each_calculation_method_requires_the_bracket_field_it_reads(
            BracketCalculationMethod method, double? percentage, double? fixedAmount, ErrorCode? expectedError)
        {
            // A single open-ended bracket from 0, so only the field checks can fail.
            var bracket = new BracketInput { AmountFrom = 0, AmountTo = null, Percentage = (decimal?)percentage, FixedAmount = (decimal?)fixedAmount };

            var result = await CreateAsync(NewRule("New rule").WithCalculationMethod(method), bracket);

            if (expectedError == null)
            {
                // On success the stored rule keeps the chosen method, and its bracket keeps both
                // values exactly as given, including the one the method does not read.
                var rule = Assert.Single(result.Rules);
                Assert.Equal(method, _db.Rules[rule.Id].CalculationMethod);
                var stored = Assert.Single(_db.Brackets, b => b.RuleId == rule.Id);
                Assert.Equal((decimal?)percentage, stored.Percentage);
                Assert.Equal((decimal?)fixedAmount, stored.FixedAmount);
            }
            else
            {
                // On failure nothing is created, the one rule's error list holds exactly the
                // expected code, and the unit of work records one rollback.
                Assert.Empty(result.Rules);
                Assert.Equal(new List<ErrorCode> { expectedError.Value }, result.Errors.Single().Select(e => e.Code).ToList());
                Assert.Equal(1, _db.UnitOfWork.Rollbacks);
            }
        }

        /// <summary>
        /// The second bracket must start where the first ends. With the first at 0 to 100, a second
        /// starting at 200 leaves a gap and one starting at 50 overlaps, so both give
        /// BRACKETS_MUST_FORM_SET. A first bracket of 100 to 50 is reversed, and an upper bound of
        /// 1e17 is reported as NUMERIC_OVERFLOW.
        /// </summary>
        [Theory]
        [InlineData(0, 100, 100, null, null)]
        [InlineData(0, 100, 200, null, ErrorCode.BRACKETS_MUST_FORM_SET)]
        [InlineData(0, 100, 50, null, ErrorCode.BRACKETS_MUST_FORM_SET)]
        [InlineData(100, 50, 50, null, ErrorCode.ABSOLUTE_BRACKET_AMOUNT_TO_LESS_THAN_AMOUNT_FROM)]
        [InlineData(0, 100, 100, 1e17, ErrorCode.NUMERIC_OVERFLOW)]
        public async Task Absolute_brackets_must_chain_without_gaps_or_reversed_bounds(
            double firstFrom, double firstTo, double secondFrom, double? secondTo, ErrorCode? expectedError)
        {
            var result = await CreateAsync(
                NewRule("New rule"),
                new BracketInput { AmountFrom = (decimal)firstFrom, AmountTo = (decimal)firstTo, Percentage = 1 },
                new BracketInput { AmountFrom = (decimal)secondFrom, AmountTo = (decimal?)secondTo, Percentage = 2 });

            if (expectedError == null)
            {
                Assert.Single(result.Rules);
            }
            else
            {
                // Contains is used rather than an exact list, so other codes may accompany the
                // expected one.
                Assert.Contains(expectedError.Value, result.Errors.Single().Select(e => e.Code));
            }
        }

        [Fact]
        public async Task Growth_brackets_need_a_previous_period_and_rising_growth_bounds()
        {
            // Growth rules bound their brackets by PercentageGrowthFrom and PercentageGrowthTo and
            // need a previous period; a range of 0 to 10 is accepted.
            var growth = NewRule("Growth").WithCalculationType(CalculationType.Growth).WithPreviousPeriod(PreviousPeriodType.ValidationDate);
            var ok = await CreateAsync(growth, new BracketInput { PercentageGrowthFrom = 0, PercentageGrowthTo = 10, Percentage = 1 });
            Assert.Single(ok.Rules);

            var reversed = await CreateAsync(
                NewRule("Reversed").WithCalculationType(CalculationType.Growth).WithPreviousPeriod(PreviousPeriodType.ValidationDate),
                new BracketInput { PercentageGrowthFrom = 10, PercentageGrowthTo = 5, Percentage = 1 });
            // A falling range, 10 to 5, yields exactly this one code.
            Assert.Equal(new List<ErrorCode> { ErrorCode.GROWTH_BRACKET_PERCENT_TO_LESS_THAN_PERCENT_FROM }, reversed.Errors.Single().Select(e => e.Code).ToList());

            // No previous period and no brackets at all.
            var noPreviousPeriod = await CreateAsync(NewRule("No previous").WithCalculationType(CalculationType.Growth));
            Assert.Contains(ErrorCode.REQUIRED_FOR_GROWTH_BRACKETS, noPreviousPeriod.Errors.Single().Select(e => e.Code));
        }

        [Fact]
        public async Task Creating_rules_reports_rule_errors_per_rule_and_fails_the_batch()
        {
            // Seeds the name that the first rule in the batch will clash with.
            _db.AddRule("Taken");

            var result = await CreateManyAsync(
                NewRule("Taken"),
                NewRule("Fine"),
                NewRule("Orphan").SetChildBracketOptions(),
                NewRule("Elsewhere").WithProjectId(99));

            // One bad rule fails the whole batch, yet Errors stays aligned with the input: index
            // 1, the valid rule, holds null rather than an empty list.
            Assert.Empty(result.Rules);
            Assert.Equal(ErrorCode.NOT_UNIQUE, Assert.Single(result.Errors[0]).Code);
            Assert.Null(result.Errors[1]);
            // Child bracket options set on a rule that has no parent.
            Assert.Contains(ErrorCode.CHILD_MUST_HAVE_PARENT, result.Errors[2].Select(e => e.Code));
            // The PROJECT_NOT_FOUND error carries the missing project id, 99, as its Id.
            Assert.Equal(99, Assert.Single(result.Errors[3], e => e.Code == ErrorCode.PROJECT_NOT_FOUND).Id);
        }

        [Fact]
        public async Task Created_rule_is_stamped_with_user_and_audited()
        {
            // Leading and trailing spaces are trimmed from the name before it is stored and
            // audited.
            var result = await CreateAsync(NewRule("  Padded name "), new BracketInput { AmountFrom = 0, Percentage = 1 });

            var rule = _db.Rules[Assert.Single(result.Rules).Id];
            Assert.Equal("Padded name", rule.Name);
            Assert.Equal(InMemoryRebates.Username, rule.CreatedBy);
            Assert.True(rule.IsNew);
            // The audit row holds the rule as JSON text, so the check matches the serialised Name
            // property.
            Assert.Contains("\"Name\":\"Padded name\"", Assert.Single(_db.AuditLogs).RebateData);
            Assert.Equal(7, _db.AuditLogs[0].CreatedByUserID);
        }

        [Fact]
        public async Task Patching_a_rule_checks_it_exists_and_keeps_names_unique()
        {
            var rule = _db.AddRule("Original");
            _db.AddRule("Other");

            // Patches map field names to values. The lowercase "name" key is still read as the
            // rule name, as the uniqueness error it produces shows.
            var result = await Handler<IPatchRules>().HandleAsync(new PatchRulesCommand(new List<RulePatch>
            {
                Patch(rule.Id, new Dictionary<string, object> { ["name"] = "Other" }),
                Patch(12345, new Dictionary<string, object> { ["Name"] = "Whatever" })
            }));

            // Errors come per patch in input order, and the failed rename leaves the stored name
            // untouched.
            Assert.Equal(ErrorCode.NOT_UNIQUE, Assert.Single(result.Errors[0]).Code);
            Assert.Equal(ErrorCode.RULE_DOES_NOT_EXIST, Assert.Single(result.Errors[1]).Code);
            Assert.Equal("Original", _db.Rules[rule.Id].Name);

            // Both fields in one patch are applied, and ModifiedBy is stamped with the current
            // user.
            var renamed = await Handler<IPatchRules>().HandleAsync(new PatchRulesCommand(new List<RulePatch>
            {
                Patch(rule.Id, new Dictionary<string, object> { ["Name"] = "Renamed", ["IsActive"] = true })
            }));

            Assert.Empty(renamed.Errors);
            Assert.Equal("Renamed", _db.Rules[rule.Id].Name);
            Assert.True(_db.Rules[rule.Id].IsActive);
            Assert.Equal(InMemoryRebates.Username, _db.Rules[rule.Id].ModifiedBy);
        }

        [Fact]
        public async Task Brackets_referenced_by_calculation_results_cannot_be_changed()
        {
            var rule = _db.AddRule("Calculated");
            _db.Brackets.Add(new Bracket { Id = 1, RuleId = rule.Id, AmountFrom = 0, Percentage = 1 });
            var newBrackets = new[] { new Bracket { AmountFrom = 0, Percentage = 5 } };

            // Marking bracket 1 as used by calculation results blocks replacing the rule's
            // brackets.
            _db.BracketsWithTransactions.Add(1);
            var refused = await Handler<ISetBracketsOnRule>().HandleAsync(new SetBracketsOnRuleCommand(rule.Id, newBrackets));
            // Here the errors are plain strings holding ErrorCode names, not ErrorCode values. The
            // stored bracket keeps its percentage of 1.
            Assert.Equal(new[] { nameof(ErrorCode.BRACKET_IS_REFERENCED_BY_CALCULATION_RESULTS) }, refused.Errors);
            Assert.Equal(1m, Assert.Single(_db.Brackets).Percentage);

            // Once no calculation result refers to the bracket, the same command replaces the set
            // and stamps the rule as modified.
            _db.BracketsWithTransactions.Clear();
            var changed = await Handler<ISetBracketsOnRule>().HandleAsync(new SetBracketsOnRuleCommand(rule.Id, newBrackets));
            Assert.Empty(changed.Errors);
            Assert.Equal(5m, Assert.Single(changed.Brackets).Percentage);
            Assert.Equal(InMemoryRebates.Username, _db.Rules[rule.Id].ModifiedBy);
        }

        [Fact]
        public async Task Groups_can_only_be_set_on_a_saved_rule_and_are_created_when_missing()
        {
            // Id 0 is a rule that was never saved, and the handler throws instead of returning
            // errors.
            await Assert.ThrowsAsync<ArgumentException>(() => Handler<ISetGroupsOnRule>().HandleAsync(new SetGroupsOnRuleCommand(0, new[] { "North" })));

            var rule = _db.AddRule("Grouped");
            // Neither group exists yet, so both are created and linked to the rule, and one audit
            // row is written for the whole change.
            await Handler<ISetGroupsOnRule>().HandleAsync(new SetGroupsOnRuleCommand(rule.Id, new[] { "North", "South" }));

            Assert.Equal(new[] { "North", "South" }, _db.Groups.Select(g => g.Description).OrderBy(d => d));
            Assert.Equal(2, _db.RuleGroups.Count(l => l.RuleId == rule.Id));
            Assert.Single(_db.AuditLogs);
        }

        /// <summary>
        /// Builds a new container on each call, all over the same _db.
        /// </summary>
        private T Handler<T>() => _db.BuildContainer().Resolve<T>();

        /// <summary>
        /// These values form a valid absolute percentage rule on project 1. The batch test shows
        /// they pass, since its "Fine" rule gets no errors.
        /// </summary>
        private static RuleBuilder NewRule(string name) =>
            new RuleBuilder()
                .WithName(name)
                .WithProjectId(1)
                .WithType(RebateType.Payable)
                .WithValidFrom(new DateTime(2024, 1, 1))
                .WithBasedOnDimension("Customer")
                .WithBasedOnCode("C1")
                .WithCalculationMethod(BracketCalculationMethod.Percentage)
                .WithCalculationType(CalculationType.Absolute)
                .WithBracketPeriod(BracketPeriodType.Year)
                .WithRetrospectiveType(RetrospectiveType.Off)
                .WithBasedOnMeasure("Sales");

        /// <summary>
        /// Wraps one rule and its brackets in a single-item create command.
        /// </summary>
        private Task<CreateRulesResult> CreateAsync(RuleBuilder rule, params BracketInput[] brackets) =>
            Handler<ICreateRules>().HandleAsync(new CreateRulesCommand(new List<RuleAndRelated> { Related(rule, brackets) }));

        /// <summary>
        /// Gives every rule one open-ended bracket of 1 percent from 0, so the only errors come
        /// from the rule fields.
        /// </summary>
        private Task<CreateRulesResult> CreateManyAsync(params RuleBuilder[] rules) =>
            Handler<ICreateRules>().HandleAsync(new CreateRulesCommand(rules.Select(r => Related(r, new[] { new BracketInput { AmountFrom = 0, Percentage = 1 } })).ToList()));

        /// <summary>
        /// No groups, and an empty list in both restriction slots.
        /// </summary>
        private static RuleAndRelated Related(RuleBuilder rule, BracketInput[] brackets) =>
            new(rule, new List<string>(), new BracketsBuilder().WithBrackets(brackets.ToList()), new List<Restriction>(), new List<Restriction>());

        /// <summary>
        /// Only the field dictionary is set; the other patch parts are left null.
        /// </summary>
        private static RulePatch Patch(int id, IDictionary<string, object> fields) =>
            new(id, fields, null, null, null, null);
    }
}
