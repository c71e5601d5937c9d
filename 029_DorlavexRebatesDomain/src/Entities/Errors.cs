/*
 * Builds every error the rebate handlers return, grouped into general failures, rule fields and
 * brackets, and comments. Each factory passes Error.Create a code, optional details, the id and
 * the input paths, in that order when given by position. Paths come from Rule and Comment property
 * names through nameof, so renaming such a property changes the path strings a client receives.
 * Bracket paths also carry the row index, so a client can point at one field of one bracket.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// The errors the rebate handlers report. Id is the rule (or comment) the error concerns, or
    /// null for one not yet saved; Paths name the offending input fields; Details carry values the
    /// client shows in its message, such as a length limit.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Errors not tied to one rule field, plus the helper that turns a column's SQL decimal
        /// type into the limit that NumericOverflow reports.
        /// </summary>
        public static class General
        {
            /// <summary>
            /// The largest value a SQL decimal(precision, scale) column holds, e.g. (18, 2) gives
            /// 9999999999999999.99.
            /// </summary>
            public static decimal GetMaxDecimal(int precision, int scale)
            {
                // Digits to the left of the point. When scale equals precision this is zero, the
                // loop below leaves integerPart at 1, and (3, 3) gives 1 - 0.001 = 0.999.
                var integerDigits = precision - scale;
                // Becomes 10 raised to the integer digit count, e.g. 1000 for (5, 2).
                // System.Decimal holds at most 28 such digits, so a larger count makes the
                // multiplication throw OverflowException.
                var integerPart = 1m;
                for (var i = 0; i < integerDigits; i++)
                {
                    integerPart *= 10;
                }

                // Becomes one unit in the last decimal place, e.g. 0.01 for scale 2 or 1 for scale
                // 0.
                var smallestStep = 1m;
                for (var i = 0; i < scale; i++)
                {
                    smallestStep /= 10;
                }

                // Taking one last-place unit off the power of ten leaves all nines, e.g. (5, 2)
                // gives 1000 - 0.01 = 999.99 and (4, 0) gives 10000 - 1 = 9999.
                return integerPart - smallestStep;
            }

            /// <summary>
            /// Carries only the code and the id, with no details or paths.
            /// </summary>
            public static Error InternalServerError(int? id) =>
                Error.Create(ErrorCode.INTERNAL_SERVER_ERROR, id: id);

            public static Error NotAuthorised(int? id) =>
                Error.Create(ErrorCode.ACTION_NOT_AUTHORISED, id: id);

            /// <summary>
            /// The limit goes into Details in the invariant culture, so 999.99 is sent with a point
            /// whatever the server culture; the single path names the field that overflowed.
            /// </summary>
            public static Error NumericOverflow(decimal maximum, string path, int? id) =>
                Error.Create(
                    ErrorCode.NUMERIC_OVERFLOW,
                    new List<string> { maximum.ToString(CultureInfo.InvariantCulture) },
                    id,
                    new List<string> { path });

            /// <summary>
            /// The field name is the only path and no details are sent.
            /// </summary>
            public static Error RequiredField(string field, int? id) =>
                Error.Create(ErrorCode.FIELD_REQUIRED, id: id, paths: new List<string> { field });
        }

        /// <summary>
        /// Errors about rule fields and brackets. The id is the rule's, or null while it is
        /// unsaved, except in ProjectNotFound.
        /// </summary>
        public static class Rule
        {
            /// <summary>
            /// Names both bounds of one bracket row, e.g. row 2 gives Brackets[2].AmountFrom and
            /// Brackets[2].AmountTo.
            /// </summary>
            public static Error AbsoluteBracketFromLargerThanTo(int? ruleId, int row) =>
                Error.Create(ErrorCode.ABSOLUTE_BRACKET_AMOUNT_TO_LESS_THAN_AMOUNT_FROM, id: ruleId, paths: BracketPaths(row, "AmountFrom", "AmountTo"));

            public static Error AbsoluteBracketsMustHaveBracketPeriod(int? id) =>
                Error.Create(ErrorCode.REQUIRED_FOR_ABSOLUTE_BRACKETS, id: id, paths: new List<string> { nameof(Entities.Rule.BracketPeriod) });

            /// <summary>
            /// Points at the whole bracket row rather than at one field of it.
            /// </summary>
            public static Error BracketIsReferencedByCalculationResults(int? ruleId, int row) =>
                Error.Create(ErrorCode.BRACKET_IS_REFERENCED_BY_CALCULATION_RESULTS, id: ruleId, paths: new List<string> { $"Brackets[{row}]" });

            public static Error BracketsMustFormSet(int? id) =>
                Error.Create(ErrorCode.BRACKETS_MUST_FORM_SET, id: id, paths: new List<string> { "Brackets" });

            /// <summary>
            /// The parent id goes into Details as an invariant-culture string, and ParentId is the
            /// path; ParentMustBeFromSameProject and ParentNotFound follow the same shape.
            /// </summary>
            public static Error ChildCannotBeParent(int parentId, int? id) =>
                Error.Create(ErrorCode.CHILD_REBATE_CANNOT_BE_PARENT, new List<string> { parentId.ToString(CultureInfo.InvariantCulture) }, id, new List<string> { nameof(Entities.Rule.ParentId) });

            public static Error ChildCannotHaveBracketField(string field, int? id) =>
                Error.Create(ErrorCode.CHILD_CANNOT_HAVE_BRACKETS, id: id, paths: new List<string> { field });

            public static Error ChildMustHaveParent(int? id) =>
                Error.Create(ErrorCode.CHILD_MUST_HAVE_PARENT, id: id, paths: new List<string> { nameof(Entities.Rule.ParentId) });

            /// <summary>
            /// Both cumulative-period errors use the BracketPeriod path and differ only in their
            /// code.
            /// </summary>
            public static Error CumulativePeriodShouldBeCalculationPeriodForGrowthRulesBasedOnCalculationPeriod(int? id) =>
                Error.Create(ErrorCode.CUMULATIVE_PERIOD_SHOULD_BE_CALCULATION_PERIOD_FOR_GROWTH_RULES_BASED_ON_CALCULATION_PERIOD, id: id, paths: new List<string> { nameof(Entities.Rule.BracketPeriod) });

            public static Error CumulativePeriodShouldBeYearForGrowthRulesNotBasedOnCalculationPeriod(int? id) =>
                Error.Create(ErrorCode.CUMULATIVE_PERIOD_SHOULD_BE_YEAR_FOR_GROWTH_RULES_NOT_BASED_ON_CALCULATION_PERIOD, id: id, paths: new List<string> { nameof(Entities.Rule.BracketPeriod) });

            public static Error CumulativePeriodStartShouldBeSetForQuarterlyRules(int? id) =>
                Error.Create(ErrorCode.CUMULATIVE_PERIOD_START_SHOULD_BE_SET_FOR_QUARTERLY_RULES, id: id, paths: new List<string> { nameof(Entities.Rule.CumulativePeriodStart) });

            /// <summary>
            /// Description, Name and comment text share the MAX_LENGTH code. The limit in Details
            /// (200 here, 100 for Name, 1000 for comment text) and the path tell them apart.
            /// </summary>
            public static Error DescriptionTooLong(int? id) =>
                Error.Create(ErrorCode.MAX_LENGTH, new List<string> { "200" }, id, new List<string> { nameof(Entities.Rule.Description) });

            public static Error DoesNotExist(int? id) =>
                Error.Create(ErrorCode.RULE_DOES_NOT_EXIST, id: id);

            /// <summary>
            /// The caller's path list is used as given, so one error can name several fields.
            /// </summary>
            public static Error EntityRequiredWhenDimensionSet(IList<string> paths, int? id) =>
                Error.Create(ErrorCode.ENTITY_REQUIRED_WHEN_DIMENSION_SET, id: id, paths: paths);

            public static Error FieldRequiredForCustomGrowthRules(string field, int? id) =>
                Error.Create(ErrorCode.REQUIRED_FOR_CUSTOM_GROWTH_RULES, id: id, paths: new List<string> { field });

            public static Error FixedAmountBracketMustHaveFixedAmount(int? ruleId, int row) =>
                Error.Create(ErrorCode.REQUIRED_FOR_FIXED_AMOUNT_BRACKETS, id: ruleId, paths: BracketPaths(row, "FixedAmount"));

            public static Error GrowthBracketFromLargerThanTo(int? ruleId, int row) =>
                Error.Create(ErrorCode.GROWTH_BRACKET_PERCENT_TO_LESS_THAN_PERCENT_FROM, id: ruleId, paths: BracketPaths(row, "PercentageGrowthFrom", "PercentageGrowthTo"));

            public static Error GrowthBracketsMustHavePreviousPeriod(int? id) =>
                Error.Create(ErrorCode.REQUIRED_FOR_GROWTH_BRACKETS, id: id, paths: new List<string> { nameof(Entities.Rule.PreviousPeriod) });

            /// <summary>
            /// The id is that of the rule whose posted transactions block the deletion.
            /// </summary>
            public static Error HasPostedTransactions(int? id) =>
                Error.Create(ErrorCode.CANNOT_DELETE_REBATE_HAS_POSTED_TRANSACTIONS, id: id);

            public static Error NameNotUnique(int? id) =>
                Error.Create(ErrorCode.NOT_UNIQUE, id: id, paths: new List<string> { nameof(Entities.Rule.Name) });

            public static Error NameTooLong(int? id) =>
                Error.Create(ErrorCode.MAX_LENGTH, new List<string> { "100" }, id, new List<string> { nameof(Entities.Rule.Name) });

            public static Error NonProRataCannotHaveSeasonalCalendar(int? id) =>
                Error.Create(ErrorCode.NON_PRO_RATA_CANNOT_HAVE_SEASONAL_CALENDAR, id: id, paths: new List<string> { nameof(Entities.Rule.SeasonalCalendarId) });

            public static Error NonRetrospectiveCannotBeProRata(int? id) =>
                Error.Create(ErrorCode.NON_RETROSPECTIVE_CANNOT_BE_PRO_RATA, id: id, paths: new List<string> { nameof(Entities.Rule.IsProRata) });

            public static Error ParentMustBeFromSameProject(int parentId, int? id) =>
                Error.Create(ErrorCode.PARENT_MUST_BE_FROM_SAME_PROJECT, new List<string> { parentId.ToString(CultureInfo.InvariantCulture) }, id, new List<string> { nameof(Entities.Rule.ParentId) });

            public static Error ParentNotFound(int parentId, int? id) =>
                Error.Create(ErrorCode.PARENT_REBATE_NOT_FOUND, new List<string> { parentId.ToString(CultureInfo.InvariantCulture) }, id, new List<string> { nameof(Entities.Rule.ParentId) });

            public static Error PercentageBracketMustHavePercentage(int? ruleId, int row) =>
                Error.Create(ErrorCode.REQUIRED_FOR_PERCENTAGE_BRACKETS, id: ruleId, paths: BracketPaths(row, "Percentage"));

            /// <summary>
            /// Names both fields of the date pair, start then end; ValidToBeforeValidFrom and
            /// ProRataMustHaveCumulativePeriodYear also carry two paths.
            /// </summary>
            public static Error PreviousPeriodEndBeforeStart(int? id) =>
                Error.Create(ErrorCode.PREVIOUS_PERIOD_END_BEFORE_START, id: id, paths: new List<string> { nameof(Entities.Rule.PreviousPeriodStart), nameof(Entities.Rule.PreviousPeriodEnd) });

            public static Error ProRataMustHaveCumulativePeriodYear(int? id) =>
                Error.Create(ErrorCode.PRO_RATA_MUST_HAVE_CUMULATIVE_PERIOD_YEAR, id: id, paths: new List<string> { nameof(Entities.Rule.IsProRata), nameof(Entities.Rule.BracketPeriod) });

            /// <summary>
            /// The id is the project that was not found, not a rule id.
            /// </summary>
            public static Error ProjectNotFound(int projectId) =>
                Error.Create(ErrorCode.PROJECT_NOT_FOUND, id: projectId, paths: new List<string> { nameof(Entities.Rule.ProjectId) });

            public static Error RetrospectiveTypeCanNotBeOffForRetrospectiveRule(int? id) =>
                Error.Create(ErrorCode.RETROSPECTIVE_TYPE_CAN_NOT_BE_OFF_FOR_RETROSPECTIVE_RULE, id: id, paths: new List<string> { nameof(Entities.Rule.RetrospectiveType) });

            public static Error RetrospectiveTypeMustBeOffForNonRetrospectiveRule(int? id) =>
                Error.Create(ErrorCode.RETROSPECTIVE_TYPE_MUST_BE_OFF_FOR_NON_RETROSPECTIVE_RULE, id: id, paths: new List<string> { nameof(Entities.Rule.RetrospectiveType) });

            public static Error RuleTypeCannotBeChanged(int? id) =>
                Error.Create(ErrorCode.RULE_TYPE_CANNOT_BE_CHANGED, id: id, paths: new List<string> { nameof(Entities.Rule.Type) });

            public static Error RuleTypeIsNotEnabled(int? id) =>
                Error.Create(ErrorCode.RULE_TYPE_IS_NOT_ENABLED, id: id, paths: new List<string> { nameof(Entities.Rule.Type) });

            public static Error ValidToBeforeValidFrom(int? id) =>
                Error.Create(ErrorCode.RULE_VALID_TO_BEFORE_VALID_FROM, id: id, paths: new List<string> { nameof(Entities.Rule.ValidFrom), nameof(Entities.Rule.ValidTo) });

            /// <summary>
            /// Builds one path per field, in the order given, all under the same row; with no
            /// fields it returns an empty list.
            /// </summary>
            private static List<string> BracketPaths(int row, params string[] fields)
            {
                var paths = new List<string>();
                foreach (var field in fields)
                {
                    paths.Add($"Brackets[{row}].{field}");
                }

                return paths;
            }
        }

        /// <summary>
        /// Errors about rule comments.
        /// </summary>
        public static class Comment
        {
            public static Error DoesNotExist(int? id) =>
                Error.Create(ErrorCode.COMMENT_DOES_NOT_EXIST, id: id);

            /// <summary>
            /// Passes no id, so the error carries only the Body path and the 1000 limit.
            /// </summary>
            public static Error TextTooLong() =>
                Error.Create(ErrorCode.MAX_LENGTH, new List<string> { "1000" }, paths: new List<string> { nameof(Entities.Comment.Body) });
        }
    }
}
