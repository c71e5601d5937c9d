using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Models.Validation;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Rebate definition checked by data annotations. BasedOnCode, BasedOnDimension and Name are
    /// always required. BracketBasis is required, and BracketPeriod and CalculationMethod must be
    /// defined enum values, unless Type is Child. Type and PreviousYearBasedOn must be defined enum
    /// values. PaymentFrequency is nullable, and EnumDataType accepts null. IsLinear and IsSeasonal
    /// are both derived and both need IsProRata. A SeasonalCalendarID makes the rebate seasonal,
    /// and its absence makes it linear. So at most one of the two is true, and neither is true when
    /// IsProRata is false. TransactionSpannedBracket is a plain string that no attribute in this
    /// class restricts.
    /// </summary>
    public class Rebate
    {
        /// <summary>
        /// Parent dimension
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string BasedOnCode { get; set; }

        /// <summary>
        /// Dimension the rebate is based on
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string BasedOnDimension { get; set; }

        /// <summary>
        /// for bracket rebates, this stores the bracket basis.
        /// </summary>
        [RequiredIfNot("Type", RebateType.Child, ErrorMessage = "REQUIRED_PROPERTY")]
        public string BracketBasis { get; set; }

        /// <summary>
        /// Period type, e.g. YearToDate, MonthToDate,RollingPeriod
        /// </summary>
        [EnumIfNot(typeof(CumulativePeriodType), "Type", RebateType.Child, ErrorMessage = "INVALID_VALUE")]
        public CumulativePeriodType BracketPeriod { get; set; }

        /// <summary>
        /// days length of bracket period.
        /// </summary>
        public byte? BracketPeriodStart { get; set; }

        /// <summary>
        /// Used to refine the bracket calculation - this dictates what the starting point of the cumulative period is.
        /// </summary>
        public DateTime? CumulativePeriodStart { get; set; }

        /// <summary>
        /// included three types: percent, fixed amount, amount plus percent.
        /// </summary>
        [EnumIfNot(typeof(BracketCalculationMethod), "Type", RebateType.Child, ErrorMessage = "INVALID_VALUE")]
        public BracketCalculationMethod CalculationMethod { get; set; }

        /// <summary>
        /// included three types: bracket,tiered,flat.
        /// </summary>
        public CalculationType CalculationType { get; set; }

        /// <summary>
        /// date created.
        /// </summary>
        public DateTime? Created { get; set; }

        /// <summary>
        /// created user.
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// date last posted.
        /// </summary>
        public DateTime? DateLastPosted { get; set; }

        /// <summary>
        /// description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Primary key.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// group
        /// </summary>
        public List<Group> Groups { get; set; }

        /// <summary>
        /// active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// whether rebate is pro rata without a seasonal calendar.
        /// </summary>
        public bool IsLinear => !SeasonalCalendarID.HasValue && IsProRata;

        /// <summary>
        /// an indicator of whether this rebate is new
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// process rebates to account for differing lengths of calculation period
        /// </summary>
        [BooleanIfBoolean("IsRetrospective", false)]
        public bool IsProRata { get; set; }

        /// <summary>
        /// Flag for whether the rebate is retrospective
        /// </summary>
        public bool IsRetrospective { get; set; }

        /// <summary>
        /// Flag for the retrospective rebate type
        /// </summary>
        public RetrospectiveType? RetrospectiveType { get; set; }

        /// <summary>
        /// Threshold for the retrospective rebate type
        /// </summary>
        public decimal? RetrospectiveThreshold { get; set; }

        /// <summary>
        /// whether rebate is pro rata with a seasonal calendar associated with it.
        /// </summary>
        public bool IsSeasonal => SeasonalCalendarID.HasValue && IsProRata;

        /// <summary>
        /// last modified date.
        /// </summary>
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// last modified user.
        /// </summary>
        public string LastModifiedBy { get; set; }

        /// <summary>
        /// rebate name
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }

        /// <summary>
        /// parent rebateid.
        /// </summary>
        public int? ParentID { get; set; }

        /// <summary>
        /// payment frequency type, default is yearly period.
        /// </summary>
        [EnumDataType(typeof(RebatePaymentFrequencyType), ErrorMessage = "INVALID_VALUE")]
        public RebatePaymentFrequencyType? PaymentFrequency { get; set; }

        /// <summary>
        /// dimension name which contain need payment members
        /// </summary>
        public string PayToCode { get; set; }

        /// <summary>
        /// dimensionName in database
        /// </summary>
        public string PayToDimension { get; set; }

        /// <summary>
        /// Indicates how to determine the value of the previous period to use in calculations.
        /// </summary>
        [EnumDataType(typeof(PreviousPeriodType), ErrorMessage = "INVALID_VALUE")]
        public PreviousPeriodType PreviousYearBasedOn { get; set; }

        /// <summary>
        /// Respective project which this rebate is linked to.
        /// This field is required and must exists in table 'dbo.Project' with the same Id as passed into the method.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int ProjectID { get; set; }

        /// <summary>
        /// This is user entry field
        /// </summary>
        public DateTime? ReferencePeriodEndMonth { get; set; }

        /// <summary>
        /// This is user entry field
        /// </summary>
        public DateTime? ReferencePeriodStartMonth { get; set; }

        /// <summary>
        /// seasonal calendar id if applicable.
        /// </summary>
        public int? SeasonalCalendarID { get; set; }


        /// <summary>
        /// transaction end date.
        /// </summary>
        public DateTime? TransactionEndMonth { get; set; }

        /// <summary>
        /// What to do if a Bracket spans to the next bracket within a Month. Allowed values: SkipToNext, ApplyToFirst, ApplyToSecond
        /// </summary>
        public string TransactionSpannedBracket { get; set; }

        /// <summary>
        /// transaction start date.
        /// </summary>
        public DateTime? TransactionStartMonth { get; set; }

        /// <summary>
        /// The rebate type: payable, receivable or child.
        /// </summary>
        [EnumDataType(typeof(RebateType), ErrorMessage = "INVALID_VALUE")]
        public RebateType Type { get; set; }

        /// <summary>
        /// date from when this record became effective.
        /// </summary>
        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// date from when this record became retarted/deleted.
        /// </summary>
        public DateTime? ValidTo { get; set; }
    }
}
