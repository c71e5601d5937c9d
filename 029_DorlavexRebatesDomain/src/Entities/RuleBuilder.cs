/*
 * Collects every value needed to create a Rule in mutable private properties, so callers can start
 * from an existing rule, change it step by step, and validate only at the end. FromExisting copies
 * a Rule's values in. ApplyPatch and the fluent With and Set methods change them and return the
 * same instance for chaining. Build hands everything, with the existing rules and projects, to
 * Rule.Create, which returns either the Rule or a list of errors. No check runs before Build, so
 * intermediate states need not be valid.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Patching;

namespace Dorlavex.Rebates.Domain.Entities
{
    public class RuleBuilder
    {
        /// <summary>
        /// One PatchFactory instance is shared by all builders.
        /// </summary>
        private static readonly PatchFactory PatchFactory = new();

        /// <summary>
        /// Each property mirrors one Rule.Create argument, and null or default values are passed
        /// through as they are; for example, Id stays 0 unless FromExisting or WithId sets it.
        /// </summary>
        private string BasedOnCode { get; set; } = null;
        private string BasedOnDimension { get; set; } = null;
        private string BasedOnMeasure { get; set; } = null;
        private BracketPeriodType? BracketPeriod { get; set; } = null;
        private DateTime? CumulativePeriodStart { get; set; } = null;
        private BracketCalculationMethod? CalculationMethod { get; set; } = null;
        private CalculationType? CalculationType { get; set; } = null;
        private DateTime? Created { get; set; } = null;
        private string CreatedBy { get; set; } = null;
        private DateTime? LastPosted { get; set; } = null;
        private string Description { get; set; }
        private int Id { get; set; } = default;
        private bool IsActive { get; set; } = default;
        private bool IsNew { get; set; } = default;
        private bool IsProRata { get; set; } = default;
        private bool IsRetrospective { get; set; } = default;
        
        private RetrospectiveType? RetrospectiveType { get; set; } = null;
        private decimal? RetrospectiveThreshold { get; set; } = null;
        
        private DateTime? Modified { get; set; } = null;
        private string ModifiedBy { get; set; } = null;
        private int MasterDetailID { get; set; } = default;
        private string Name { get; set; }
        private int? ParentId { get; set; } = null;
        private RebatePaymentFrequencyType? PaymentFrequency { get; set; } = null;
        private string CategorizationCode { get; set; }
        private string CategorizationDimension { get; set; }
        private PreviousPeriodType? PreviousPeriod { get; set; } = null;
        private int ProjectId { get; set; } = default;
        private DateTime? PreviousPeriodEnd { get; set; } = null;
        private DateTime? PreviousPeriodStart { get; set; } = null;
        private int? SeasonalCalendarId { get; set; } = null;
        private DateTime? TransactionEndMonth { get; set; } = null;
        private DateTime? TransactionStartMonth { get; set; } = null;
        private RebateType Type { get; set; } = default;
        private DateTime ValidFrom { get; set; } = default;
        private DateTime? ValidTo { get; set; } = null;

        /// <summary>
        /// Copies each of the builder's values from the rule, including Id, IsNew and the created
        /// and modified fields. Callers that want a new rule must override those afterwards with
        /// WithId, WithIsNew and the like.
        /// </summary>
        public static RuleBuilder FromExisting(Rule existing)
        {
            return new RuleBuilder
            {
                BasedOnCode = existing.BasedOnCode,
                BasedOnDimension = existing.BasedOnDimension,
                BasedOnMeasure = existing.BasedOnMeasure,
                BracketPeriod = existing.BracketPeriod,
                CumulativePeriodStart = existing.CumulativePeriodStart,
                CalculationMethod = existing.CalculationMethod,
                CalculationType = existing.CalculationType,
                Created = existing.Created,
                CreatedBy = existing.CreatedBy,
                LastPosted = existing.LastPosted,
                Description = existing.Description,
                Id = existing.Id,
                IsActive = existing.IsActive,
                IsNew = existing.IsNew,
                IsProRata = existing.IsProRata,
                IsRetrospective = existing.IsRetrospective,
                RetrospectiveType = existing.RetrospectiveType,
                RetrospectiveThreshold = existing.RetrospectiveThreshold,
                Modified = existing.Modified,
                ModifiedBy = existing.ModifiedBy,
                MasterDetailID = existing.MasterDetailID,
                Name = existing.Name,
                ParentId = existing.ParentId,
                PaymentFrequency = existing.PaymentFrequency,
                CategorizationCode = existing.CategorizationCode,
                CategorizationDimension = existing.CategorizationDimension,
                PreviousPeriod = existing.PreviousPeriod,
                ProjectId = existing.ProjectId,
                PreviousPeriodEnd = existing.PreviousPeriodEnd,
                PreviousPeriodStart = existing.PreviousPeriodStart,
                SeasonalCalendarId = existing.SeasonalCalendarId,
                TransactionEndMonth = existing.TransactionEndMonth,
                TransactionStartMonth = existing.TransactionStartMonth,
                Type = existing.Type,
                ValidFrom = existing.ValidFrom,
                ValidTo = existing.ValidTo
            };
        }

        /// <summary>
        /// The patch is created for the RuleBuilder type and applied to this instance. It therefore
        /// changes builder values rather than a Rule, and its result is still checked when Build
        /// calls Rule.Create.
        /// </summary>
        public RuleBuilder ApplyPatch(IDictionary<string, object> patch)
        {
            PatchFactory.Create<RuleBuilder>(patch).Apply(this);
            return this;
        }

        /// <summary>
        /// Arguments are passed by position in Rule.Create's parameter order. Many neighbours share
        /// a type, such as three strings in a row and several DateTime? values, so a swapped pair
        /// would still compile and silently assign the wrong field.
        /// </summary>
        public Result<Rule, IList<Error>> Build(IEnumerable<RuleBasicPropertiesForValidation> existingRules, IEnumerable<Project> existingProjects)
        {
            return Rule.Create(
                existingRules, existingProjects,
                BasedOnCode, BasedOnDimension, BasedOnMeasure, BracketPeriod, CumulativePeriodStart, CalculationMethod, 
                CalculationType, Created, CreatedBy, LastPosted, Description, Id, IsActive, IsNew, IsProRata, IsRetrospective, RetrospectiveType,
                RetrospectiveThreshold, Modified, ModifiedBy, MasterDetailID, Name, ParentId, PaymentFrequency, CategorizationCode,
                CategorizationDimension, PreviousPeriod, ProjectId, PreviousPeriodEnd, PreviousPeriodStart, SeasonalCalendarId,
                TransactionEndMonth, TransactionStartMonth, Type, ValidFrom, ValidTo
            );
        }

        /// <summary>
        /// Turns the builder into a Child rule. It clears the calculation method and type, based-on
        /// measure, bracket period, cumulative start, previous-period values, retrospective
        /// settings, pro rata and seasonal calendar. Name, dates, project, parent, based-on
        /// dimension and code, categorization and payment frequency are kept.
        /// </summary>
        public RuleBuilder SetChildBracketOptions()
        {
            Type = RebateType.Child;
            CalculationMethod = null;
            CalculationType = null;
            BasedOnMeasure = null;
            BracketPeriod = null;
            CumulativePeriodStart = null;
            PreviousPeriod = null;
            PreviousPeriodEnd = null;
            PreviousPeriodStart = null;
            IsProRata = false;
            IsRetrospective = false;
            RetrospectiveType = null;
            RetrospectiveThreshold = null;
            SeasonalCalendarId = null;
            return this;
        }
        
        /// <summary>
        /// Sets pro rata directly. SetIsRetrospective(false) and SetChildBracketOptions both reset
        /// it to false, so call this after them.
        /// </summary>
        public RuleBuilder WithIsProRata(bool isProRata)
        {
            IsProRata = isProRata;
            return this;
        }
        
        public RuleBuilder WithRetrospectiveType(RetrospectiveType? retrospectiveType)
        {
            RetrospectiveType = retrospectiveType;
            return this;
        }
        
        public RuleBuilder WithRetrospectiveThreshold(decimal? retrospectiveThreshold)
        {
            RetrospectiveThreshold = retrospectiveThreshold;
            return this;
        }
        
        public RuleBuilder WithSeasonalCalendar(int? seasonalCalendarId)
        {
            SeasonalCalendarId = seasonalCalendarId;
            return this;
        }
        
        /// <summary>
        /// Also overwrites RetrospectiveType: true gives Static and false gives Rolling, so a
        /// WithRetrospectiveType call must come after this one to take effect. For false,
        /// threshold, pro rata and seasonal calendar are cleared too; a builder with threshold 5,
        /// pro rata true and calendar 3 ends with Rolling, null, false and null. For true those
        /// three values are left as they were.
        /// </summary>
        public RuleBuilder SetIsRetrospective(bool isRetrospective)
        {
            IsRetrospective = isRetrospective;
            RetrospectiveType = isRetrospective ? Entities.RetrospectiveType.Static : Entities.RetrospectiveType.Rolling;
            if (isRetrospective) return this;
            RetrospectiveThreshold = null;
            IsProRata = false;
            SeasonalCalendarId = null;
            return this;
        }

        /// <summary>
        /// WithCreated and WithModified take a non-null DateTime, so they can set these nullable
        /// values but cannot clear them.
        /// </summary>
        public RuleBuilder WithCreated(DateTime created)
        {
            Created = created;
            return this;
        }

        public RuleBuilder WithCreatedBy(string createdBy)
        {
            CreatedBy = createdBy;
            return this;
        }

        public RuleBuilder WithModified(DateTime modified)
        {
            Modified = modified;
            return this;
        }

        public RuleBuilder WithModifiedBy(string modifiedBy)
        {
            ModifiedBy = modifiedBy;
            return this;
        }

        public RuleBuilder WithIsNew(bool isNew)
        {
            IsNew = isNew;
            return this;
        }

        public RuleBuilder WithName(string name)
        {
            Name = name;
            return this;
        }

        public RuleBuilder WithDescription(string description)
        {
            Description = description;
            return this;
        }

        public RuleBuilder WithValidFrom(DateTime validFrom)
        {
            ValidFrom = validFrom;
            return this;
        }

        /// <summary>
        /// Takes a non-null date, so ValidTo cannot be cleared through this method.
        /// </summary>
        public RuleBuilder WithValidTo(DateTime validTo)
        {
            ValidTo = validTo;
            return this;
        }

        public RuleBuilder WithType(RebateType type)
        {
            Type = type;
            return this;
        }

        /// <summary>
        /// ParentId is nullable in the builder, but this setter can only assign a value and never
        /// clears it.
        /// </summary>
        public RuleBuilder WithParentId(int parentId)
        {
            ParentId = parentId;
            return this;
        }

        public RuleBuilder WithProjectId(int projectId)
        {
            ProjectId = projectId;
            return this;
        }

        public RuleBuilder WithCalculationMethod(BracketCalculationMethod? calculationMethod)
        {
            CalculationMethod = calculationMethod;
            return this;
        }

        public RuleBuilder WithCalculationType(CalculationType? calculationType)
        {
            CalculationType = calculationType;
            return this;
        }
        
        public RuleBuilder WithBasedOnMeasure(string basedOnMeasure)
        {
            BasedOnMeasure = basedOnMeasure;
            return this;
        }
        
        public RuleBuilder WithBracketPeriod(BracketPeriodType? bracketPeriod)
        {
            BracketPeriod = bracketPeriod;
            return this;
        }
        
        public RuleBuilder WithPreviousPeriod(PreviousPeriodType? previousPeriod)
        {
            PreviousPeriod = previousPeriod;
            return this;
        }
        
        public RuleBuilder WithPreviousPeriodEnd(DateTime? previousPeriodEnd)
        {
            PreviousPeriodEnd = previousPeriodEnd;
            return this;
        }
        
        public RuleBuilder WithPreviousPeriodStart(DateTime? previousPeriodStart)
        {
            PreviousPeriodStart = previousPeriodStart;
            return this;
        }
        
        /// <summary>
        /// Id is passed to Rule.Create as given. FromExisting copies the source's Id, so this
        /// method is one way to change it on a copied builder.
        /// </summary>
        public RuleBuilder WithId(int id)
        {
            Id = id;
            return this;
        }
        
        public RuleBuilder WithBasedOnDimension(string basedOnDimension)
        {
            BasedOnDimension = basedOnDimension;
            return this;
        }
        
        /// <summary>
        /// SetChildBracketOptions keeps the BasedOnCode and BasedOnDimension set here but clears
        /// BasedOnMeasure.
        /// </summary>
        public RuleBuilder WithBasedOnCode(string basedOnCode)
        {
            BasedOnCode = basedOnCode;
            return this;
        }
    }
}
