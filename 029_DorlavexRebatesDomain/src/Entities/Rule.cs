/*
 * Validates the inputs for a rebate rule and, only if every check passes, builds a Rule from them.
 * Create trims the name and description, then runs four static validators over the same inputs,
 * each returning its own error builder. It gathers all their errors, so the caller sees every
 * problem at once rather than only the first. The child-rule check and the non-child bracket check
 * each return empty for the other type, so exactly one of them adds errors for a given rule.
 * Uniqueness, parent and project checks work only against the rule and project collections the
 * caller passes in; nothing is looked up elsewhere.
 */
namespace Dorlavex.Rebates.Domain.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using CSharpFunctionalExtensions;

    /// <summary>
    /// Rule entity with public setters. Only Create validates; setting properties directly skips
    /// every check except the month normalization in the previous-period setters.
    /// </summary>
    public class Rule : IHasId
    {
        /// <summary>
        /// Backing field for PreviousPeriodEnd. Once set, it holds the last second of a month.
        /// </summary>
        private DateTime? _previousPeriodEnd;
        /// <summary>
        /// Backing field for PreviousPeriodStart. Once set, it holds midnight on the first day of a
        /// month.
        /// </summary>
        private DateTime? _previousPeriodStart;

        /// <summary>
        /// Create uses this constructor through an object initializer; a Rule built this way
        /// directly has no validation applied.
        /// </summary>
        public Rule()
        {
        }

        /// <summary>
        /// Returns either a Rule or the full list of validation errors. Both return statements rely
        /// on the implicit conversions of CSharpFunctionalExtensions' Result, which turn an error
        /// list into a failure and a Rule into a success.
        /// </summary>
        public static Result<Rule, IList<Error>> Create(
            IEnumerable<RuleBasicPropertiesForValidation> existingRules,
            IEnumerable<Project> existingProjects,
            string basedOnCode = null,
            string basedOnDimension = null,
            string basedOnMeasure = null,
            BracketPeriodType? cumulativePeriod = null,
            DateTime? cumulativePeriodStart = null,
            BracketCalculationMethod? calculationMethod = null,
            CalculationType? calculationType = null,
            DateTime? created = null,
            string createdBy = null,
            DateTime? lastPosted = null,
            string description = null,
            int id = 0,
            bool isActive = false,
            bool isNew = false,
            bool isProRata = false,
            bool isRetrospective = false,
            RetrospectiveType? retrospectiveType = null,
            decimal? retrospectiveThreshold = null,
            DateTime? modified = null,
            string modifiedBy = null,
            int masterDetailID = 0,
            string name = null,
            int? parentId = null,
            RebatePaymentFrequencyType? paymentFrequency = null,
            string categorizationCode = null,
            string categorizationDimension = null,
            PreviousPeriodType? previousPeriod = null,
            int projectId = 0,
            DateTime? previousPeriodEnd = null,
            DateTime? previousPeriodStart = null,
            int? seasonalCalendarId = null,
            DateTime? transactionEndMonth = null,
            DateTime? transactionStartMonth = null,
            RebateType type = RebateType.Receivable,
            DateTime validFrom = default(DateTime),
            DateTime? validTo = null)
        {
            // An id of 0 marks an unsaved rule and becomes null. Comparing an int with a null int?
            // is never equal, so every same-project rule counts in the name check, and the
            // type-change check never fires.
            var idOrNull = id == 0 ? (int?)null : id;

            var errors = ImmutableList.CreateBuilder<Error>();

            // Trimming comes before validation, so the length, blank and uniqueness checks and the
            // stored value all use the trimmed text. A name of only spaces becomes empty and is
            // reported as missing.
            name = name?.Trim();
            description = description?.Trim();

            // Every validator runs unconditionally, so one input can add errors from more than one
            // of them.
            errors.AddRange(validateNameAndScope(
                idOrNull,
                name,
                projectId,
                type,
                validFrom,
                validTo,
                basedOnDimension,
                basedOnCode,
                existingRules,
                existingProjects,
                description));

            errors.AddRange(validateChildRule(
                idOrNull,
                parentId,
                projectId,
                type,
                cumulativePeriod,
                calculationMethod,
                calculationType,
                basedOnMeasure,
                isRetrospective,
                retrospectiveType,
                retrospectiveThreshold,
                isProRata,
                previousPeriod,
                previousPeriodEnd,
                previousPeriodStart,
                seasonalCalendarId,
                existingRules));

            errors.AddRange(validateBracketOptionsForNonChildRule(
                idOrNull,
                cumulativePeriod,
                cumulativePeriodStart,
                calculationMethod,
                calculationType,
                basedOnMeasure,
                isRetrospective,
                retrospectiveType,
                isProRata,
                previousPeriod,
                previousPeriodEnd,
                previousPeriodStart,
                seasonalCalendarId,
                type));

            errors.AddRange(validateCategorization(
                categorizationDimension, categorizationCode));

            // With any error present, no Rule is built and none of the inputs is stored.
            if (errors.Any())
            {
                return errors.ToImmutable();
            }

            // PreviousPeriodEnd and PreviousPeriodStart go through their setters here, so the
            // stored values are moved to month boundaries rather than kept as passed.
            var rule = new Rule
            {
                BasedOnCode = basedOnCode,
                BasedOnDimension = basedOnDimension,

                BasedOnMeasure = basedOnMeasure,

                BracketPeriod = cumulativePeriod,

                CumulativePeriodStart = cumulativePeriodStart,

                CalculationMethod = calculationMethod,
                CalculationType = calculationType,
                Created = created,
                CreatedBy = createdBy,
                LastPosted = lastPosted,
                Description = description,
                Id = id,
                IsActive = isActive,
                IsNew = isNew,
                IsProRata = isProRata,
                IsRetrospective = isRetrospective,
                RetrospectiveType = retrospectiveType,
                RetrospectiveThreshold = retrospectiveThreshold,
                Modified = modified,
                ModifiedBy = modifiedBy,
                MasterDetailID = masterDetailID,
                Name = name,
                ParentId = parentId,
                PaymentFrequency = paymentFrequency,
                CategorizationCode = categorizationCode,
                CategorizationDimension = categorizationDimension,
                PreviousPeriod = previousPeriod,
                ProjectId = projectId,
                PreviousPeriodEnd = previousPeriodEnd,
                PreviousPeriodStart = previousPeriodStart,
                SeasonalCalendarId = seasonalCalendarId,
                TransactionEndMonth = transactionEndMonth,
                TransactionStartMonth = transactionStartMonth,
                Type = type,
                ValidFrom = validFrom,
                ValidTo = validTo
            };

            return rule;
        }

        /// <summary>
        /// Checks the name, description, uniqueness, type stability, project, validity dates and
        /// based-on fields, for every rule type.
        /// </summary>
        private static ImmutableList<Error>.Builder validateNameAndScope(
            int? id,
            string name,
            int projectId,
            RebateType type,
            DateTime validFrom,
            DateTime? validTo,
            string basedOnDimension,
            string basedOnCode,
            IEnumerable<RuleBasicPropertiesForValidation> ruleNamesTypesAndIds,
            IEnumerable<Project> existingProjects,
            string description)
        {
            var errors = ImmutableList.CreateBuilder<Error>();

            if (string.IsNullOrWhiteSpace(name))
            {
                // A name that is null, empty or only whitespace gives this error; the length limit
                // is checked only for a name that is present.
                errors.Add(Errors.General.RequiredField(nameof(Name), id));
            }
            else if (name.Length > 100)
            {
                // The limit of 100 characters applies to the trimmed name.
                errors.Add(Errors.Rule.NameTooLong(id));
            }

            // A null description is allowed; only a non-null description longer than 200
            // characters after trimming is rejected.
            if (description != null && description.Length > 200)
            {
                errors.Add(Errors.Rule.DescriptionTooLong(id));
            }

            // Names must be unique within a project. The comparison is string.Equals, so it is
            // case-sensitive, and a rule is excluded from matching itself by its id.
            if (ruleNamesTypesAndIds.Any(rule => rule.ProjectId == projectId && rule.Id != id && rule.Name.Equals(name)))
            {
                errors.Add(Errors.Rule.NameNotUnique(id));
            }

            // Fires only when an existing rule has the same id but a different type; a new rule
            // has a null id and never matches.
            if (ruleNamesTypesAndIds.Any(rule => rule.Id == id && rule.Type != type))
            {
                errors.Add(Errors.Rule.RuleTypeCannotBeChanged(id));
            }

            // The project must be in the supplied list. The enabled flags are checked only for
            // Payable and Receivable, so a Child rule passes whatever the project's flags are.
            var existingProject = existingProjects.FirstOrDefault(project => project.ID == projectId);
            if (existingProject == null)
            {
                errors.Add(Errors.Rule.ProjectNotFound(projectId));
            }
            else if ((type == RebateType.Payable && !existingProject.PayableEnabled)
                     || (type == RebateType.Receivable && !existingProject.ReceivableEnabled))
            {
                errors.Add(Errors.Rule.RuleTypeIsNotEnabled(id));
            }

            // default(DateTime) is also the parameter's default, so an omitted ValidFrom is
            // reported as missing.
            if (validFrom == default(DateTime))
            {
                errors.Add(Errors.General.RequiredField(nameof(ValidFrom), id));
            }

            // A ValidTo equal to ValidFrom is allowed; only a strictly earlier date fails, and a
            // null ValidTo means no end date.
            if (validTo != null && validTo < validFrom)
            {
                errors.Add(Errors.Rule.ValidToBeforeValidFrom(id));
            }

            if (string.IsNullOrWhiteSpace(basedOnDimension))
            {
                // BasedOnDimension and BasedOnCode are checked separately, so with both blank the
                // caller gets two errors.
                errors.Add(Errors.General.RequiredField(nameof(BasedOnDimension), id));
            }

            if (string.IsNullOrWhiteSpace(basedOnCode))
            {
                // This error names both based-on fields, and it fires on a blank code even when
                // the dimension is blank too.
                errors.Add(Errors.Rule.EntityRequiredWhenDimensionSet(
                    new List<string>
                    {
                        nameof(BasedOnDimension),
                        nameof(BasedOnCode)
                    },
                    id));
            }

            return errors;
        }

        /// <summary>
        /// Applies only to Child rules. It checks the parent, then requires every bracket setting
        /// listed below to be unset or false.
        /// </summary>
        private static ImmutableList<Error>.Builder validateChildRule(
            int? id,
            int? parentId,
            int projectId,
            RebateType type,
            BracketPeriodType? bracketPeriod,
            BracketCalculationMethod? calculationMethod,
            CalculationType? calculationType,
            string basedOnMeasure,
            bool isRetrospective,
            RetrospectiveType? retrospectiveType,
            decimal? retrospectiveThreshold,
            bool isProRata,
            PreviousPeriodType? previousPeriod,
            DateTime? previousPeriodEnd,
            DateTime? previousPeriodStart,
            int? seasonalCalendarId,
            IEnumerable<RuleBasicPropertiesForValidation> ruleNamesTypesAndIds)
        {
            var errors = ImmutableList.CreateBuilder<Error>();

            if (type != RebateType.Child)
            {
                return errors;
            }

            // The parent checks form one else-if chain, so only the first failing condition is
            // reported.
            if (parentId == null)
            {
                errors.Add(Errors.Rule.ChildMustHaveParent(id));
            }
            else
            {
                // The parent must be among the supplied existing rules; a parent missing from that
                // collection is reported as not found.
                var parentRule = ruleNamesTypesAndIds.FirstOrDefault(rule => rule.Id == parentId);

                if (parentRule == null)
                {
                    errors.Add(Errors.Rule.ParentNotFound(parentId.Value, id));
                }
                else if (parentRule.ProjectId != projectId)
                {
                    errors.Add(Errors.Rule.ParentMustBeFromSameProject(parentId.Value, id));
                }
                else if (parentRule.Type == RebateType.Child)
                {
                    errors.Add(Errors.Rule.ChildCannotBeParent(parentId.Value, id));
                }
            }

            // Each bracket field a child sets adds its own error, so a child carrying several of
            // them gets one error per field.
            if (calculationMethod != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(CalculationMethod), id));
            }

            if (calculationType != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(CalculationType), id));
            }

            if (bracketPeriod != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(BracketPeriod), id));
            }

            if (previousPeriod != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(PreviousPeriod), id));
            }

            if (previousPeriodEnd != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(PreviousPeriodEnd), id));
            }

            if (previousPeriodStart != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(PreviousPeriodStart), id));
            }

            if (isRetrospective)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(IsRetrospective), id));
            }

            if (retrospectiveType != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(RetrospectiveType), id));
            }

            if (retrospectiveThreshold != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(RetrospectiveThreshold), id));
            }

            if (isProRata)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(IsProRata), id));
            }

            if (seasonalCalendarId != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(SeasonalCalendarId), id));
            }

            // For children, any non-null BasedOnMeasure fails, including an empty string.
            if (basedOnMeasure != null)
            {
                errors.Add(Errors.Rule.ChildCannotHaveBracketField(nameof(BasedOnMeasure), id));
            }

            return errors;
        }

        /// <summary>
        /// Applies only to non-child rules. It requires the bracket settings and checks that they
        /// agree with each other.
        /// </summary>
        private static ImmutableList<Error>.Builder validateBracketOptionsForNonChildRule(
            int? id, BracketPeriodType? cumulativePeriod,
            DateTime? cumulativePeriodStart,
            BracketCalculationMethod? calculationMethod,
            CalculationType? calculationType,
            string basedOnMeasure,
            bool isRetrospective,
            RetrospectiveType? retrospectiveType,
            bool isProRata,
            PreviousPeriodType? previousPeriod,
            DateTime? previousPeriodEnd,
            DateTime? previousPeriodStart,
            int? seasonalCalendarId,
            RebateType type)
        {
            var errors = ImmutableList.CreateBuilder<Error>();

            if (type == RebateType.Child)
            {
                return errors;
            }

            // A non-child rule must set CalculationMethod; nothing else in this method depends on
            // its value.
            if (calculationMethod == null)
            {
                errors.Add(Errors.General.RequiredField(nameof(CalculationMethod), id));
            }

            // Absolute needs a cumulative period, Growth needs a previous period and null is
            // reported as missing. Any other value adds no error in this switch.
            switch (calculationType)
            {
                case Rebates.CalculationType.Absolute:
                    if (cumulativePeriod == null)
                    {
                        errors.Add(Errors.Rule.AbsoluteBracketsMustHaveBracketPeriod(id));
                    }

                    break;
                case Rebates.CalculationType.Growth:
                    if (previousPeriod == null)
                    {
                        errors.Add(Errors.Rule.GrowthBracketsMustHavePreviousPeriod(id));
                    }

                    break;
                case null:
                    errors.Add(Errors.General.RequiredField(nameof(CalculationType), id));
                    break;
            }

            // A custom growth period needs both bounds. The order check compares the raw
            // arguments, before the setters move them to month boundaries.
            if (calculationType == Rebates.CalculationType.Growth
                && previousPeriod == PreviousPeriodType.Custom)
            {
                if (previousPeriodStart == null)
                {
                    errors.Add(Errors.Rule.FieldRequiredForCustomGrowthRules(
                        nameof(PreviousPeriodStart),
                        id));
                }

                if (previousPeriodEnd == null)
                {
                    errors.Add(Errors.Rule.FieldRequiredForCustomGrowthRules(
                        nameof(PreviousPeriodEnd),
                        id));
                }

                if (previousPeriodStart != null
                    && previousPeriodEnd != null && previousPeriodStart > previousPeriodEnd)
                {
                    errors.Add(Errors.Rule.PreviousPeriodEndBeforeStart(id));
                }
            }

            // A growth rule based on transaction start and end must use a monthly cumulative
            // period.
            if (calculationType == Rebates.CalculationType.Growth
                && previousPeriod == PreviousPeriodType.TransactionStartEnd
                && cumulativePeriod != BracketPeriodType.Month)
            {
                errors.Add(Errors.Rule.CumulativePeriodShouldBeCalculationPeriodForGrowthRulesBasedOnCalculationPeriod(id));
            }

            // Every other growth rule, including one with a null previous period, must use a
            // yearly cumulative period. Together with the previous check, each growth rule is tied
            // to exactly one period type.
            if (calculationType == Rebates.CalculationType.Growth
                && previousPeriod != PreviousPeriodType.TransactionStartEnd
                && cumulativePeriod != BracketPeriodType.Year)
            {
                errors.Add(Errors.Rule.CumulativePeriodShouldBeYearForGrowthRulesNotBasedOnCalculationPeriod(id));
            }

            // Quarterly brackets need an explicit start for the cumulative period.
            if (cumulativePeriod == BracketPeriodType.Quarter
                && cumulativePeriodStart == null)
            {
                errors.Add(Errors.Rule.CumulativePeriodStartShouldBeSetForQuarterlyRules(id));
            }

            // Pro rata requires a retrospective rule, and the next check requires a yearly
            // cumulative period. A rule that breaks both gets two errors.
            if (isProRata && !isRetrospective)
            {
                errors.Add(Errors.Rule.NonRetrospectiveCannotBeProRata(id));
            }

            if (isProRata && cumulativePeriod != BracketPeriodType.Year)
            {
                errors.Add(Errors.Rule.ProRataMustHaveCumulativePeriodYear(id));
            }

            // RetrospectiveType is required for every non-child rule, even a non-retrospective
            // one, which would use Off.
            if (retrospectiveType == null)
            {
                errors.Add(Errors.General.RequiredField(nameof(RetrospectiveType), id));
            }

            // These two checks cover only Off and AllTransactions. A retrospective rule must not
            // be Off, and a non-retrospective rule must not be AllTransactions; any other value is
            // not constrained here.
            if (isRetrospective && retrospectiveType == Entities.RetrospectiveType.Off)
            {
                errors.Add(Errors.Rule.RetrospectiveTypeCanNotBeOffForRetrospectiveRule(id));
            }

            if (!isRetrospective && retrospectiveType == Entities.RetrospectiveType.AllTransactions)
            {
                errors.Add(Errors.Rule.RetrospectiveTypeMustBeOffForNonRetrospectiveRule(id));
            }

            // A seasonal calendar is allowed only on pro rata rules.
            if (!isProRata && seasonalCalendarId != null)
            {
                errors.Add(Errors.Rule.NonProRataCannotHaveSeasonalCalendar(id));
            }

            // Only null counts as missing here, so an empty measure string passes.
            if (basedOnMeasure == null)
            {
                errors.Add(Errors.General.RequiredField(
                    nameof(BasedOnMeasure),
                    id));
            }

            return errors;
        }

        /// <summary>
        /// A categorization dimension without a code is rejected, while a code without a dimension
        /// is allowed. Because this check does not receive the rule id, the error carries null.
        /// </summary>
        private static ImmutableList<Error>.Builder validateCategorization(
            string categorizationDimension, string categorizationCode)
        {
            var errors = ImmutableList.CreateBuilder<Error>();
            if (!string.IsNullOrWhiteSpace(categorizationDimension)
                && string.IsNullOrWhiteSpace(categorizationCode))
            {
                errors.Add(Errors.Rule.EntityRequiredWhenDimensionSet(
                    new List<string>
                    {
                        nameof(CategorizationDimension),
                        nameof(CategorizationCode)
                    },
                    null));
            }

            return errors;
        }

        public string BasedOnCode { get; set; }

        public string BasedOnDimension { get; set; }

        /// <summary>
        /// Is derived from ValidFrom
        /// </summary>
        public byte? BracketPeriodStart => (byte)ValidFrom.Month;

        public string BasedOnMeasure { get; set; }

        public BracketPeriodType? BracketPeriod { get; set; }

        public DateTime? CumulativePeriodStart { get; set; }

        public BracketCalculationMethod? CalculationMethod { get; set; }

        public CalculationType? CalculationType { get; set; }

        public DateTime? Created { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? LastPosted { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Create treats 0 as an unsaved rule when validating.
        /// </summary>
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsNew { get; set; }

        public bool IsProRata { get; set; }

        public bool IsRetrospective { get; set; }

        public RetrospectiveType? RetrospectiveType { get; set; }

        public decimal? RetrospectiveThreshold { get; set; }

        public DateTime? Modified { get; set; }

        public string ModifiedBy { get; set; }

        public int MasterDetailID { get; set; }

        public string Name { get; set; }

        public int? ParentId { get; set; }

        public RebatePaymentFrequencyType? PaymentFrequency { get; set; }

        public string CategorizationCode { get; set; }

        public string CategorizationDimension { get; set; }

        public PreviousPeriodType? PreviousPeriod { get; set; }

        public int ProjectId { get; set; }

        /// <summary>
        /// Stores the last second of the given month. For example, a value on the 15th at 10:30
        /// becomes the first of that month, then one month later minus one second, which is
        /// 23:59:59 on the month's last day. The time of day passed in is discarded.
        /// </summary>
        public DateTime? PreviousPeriodEnd
        {
            get => _previousPeriodEnd;
            set
            {
                if (value != null)
                {
                    // value is known to be non-null here, so the casts from the nullable Year and
                    // Month always succeed. The new DateTime has Kind Unspecified, whatever the
                    // Kind of the input.
                    var first = new DateTime(year: (int)value?.Year, month: (int)value?.Month, day: 1);
                    var lastDayOfMonth = first.AddMonths(1).AddSeconds(-1);

                    _previousPeriodEnd = lastDayOfMonth;
                }
                else
                {
                    _previousPeriodEnd = null;
                }
            }
        }

        /// <summary>
        /// Stores midnight on the first day of the given month, for example the 15th at 10:30
        /// becomes the 1st at 00:00, so the start and end setters together cover whole months.
        /// </summary>
        public DateTime? PreviousPeriodStart
        {
            get => _previousPeriodStart;
            set
            {
                if (value != null)
                {
                    _previousPeriodStart = new DateTime(
                        value.Value.Year,
                        value.Value.Month,
                        1);
                }
                else
                {
                    _previousPeriodStart = null;
                }
            }
        }

        public int? SeasonalCalendarId { get; set; }

        public DateTime? TransactionEndMonth { get; set; }

        public DateTime? TransactionStartMonth { get; set; }

        /// <summary>
        /// Setting Type to Child changes which validators apply in Create: parent rules instead of
        /// required bracket settings.
        /// </summary>
        public RebateType Type { get; set; }

        /// <summary>
        /// BracketPeriodStart takes its month from this value. Create rejects the default value as
        /// missing.
        /// </summary>
        public DateTime ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Stamps the modification time in UTC along with the given user name. Create does not call
        /// this; it stores whatever Modified and ModifiedBy it is given.
        /// </summary>
        public void UpdateModifiedFields(string username)
        {
            Modified = DateTime.UtcNow;
            ModifiedBy = username;
        }
    }
}
