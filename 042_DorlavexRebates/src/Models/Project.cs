using System;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Rebates.Models.Validation;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Project settings checked by data annotations. CalculationPrecision and DisplayPrecision must
    /// lie between 0 and 6 inclusive. They report MUST_BE_BETWEEN, with the placeholders {1} and
    /// {2} filled with 0 and 6. DatabaseId is nullable so that Required can reject a missing value.
    /// Name is always required. The payable stream and both payable scalar variables are required
    /// only when PayableEnabled is true. The three receivable fields follow ReceivableEnabled in
    /// the same way. The two flags are independent, so a project may enable both sides or neither.
    /// </summary>
    public class Project
    {
        /// <summary>
        /// The precision that calculations will be rounded to. The range is between 0 and 6.
        /// </summary>
        [Range(0, 6, ErrorMessage = "MUST_BE_BETWEEN:{1}:{2}")]
        public int CalculationPrecision { get; set; }

        /// <summary>
        /// The ID that this project will use for connecting to a specific database in Dorlavex
        /// </summary>
        [Required]
        public int? DatabaseId { get; set; }

        /// <summary>
        /// The description of the project
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The precision that displayed numbers will be rounded to. The range is between 0 and 6.
        /// </summary>
        [Range(0, 6, ErrorMessage = "MUST_BE_BETWEEN:{1}:{2}")]
        public int DisplayPrecision { get; set; }

        /// <summary>
        /// Indicates whether the user can choose the date that postings will be recorded under.
        /// </summary>
        public bool EditableCalculationDate { get; set; }

        /// <summary>
        /// The unique identifier of this project
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Indicates that this project is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// When a calculation is scheduled to run, this represents the job that was created.
        /// </summary>
        public string JobID { get; set; }

        /// <summary>
        /// Indicates the time that this project was last calculated
        /// </summary>
        public DateTime? LastCalculated { get; set; }

        /// <summary>
        /// A user that last modified this project
        /// </summary>
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Indicates the time that this project was last modified
        /// </summary>
        public DateTime? ModifiedOn { get; set; }

        /// <summary>
        /// The name of this project as given by the user
        /// </summary>
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// A transaction group override for calculating payable rebates. This is defined on the Dorlavex collection - used if using a published collection.
        /// </summary>
        [RequiredIfBoolean("PayableEnabled", true, ErrorMessage = "REQUIRED_PROPERTY")]
        public string PayableCalculationStream { get; set; }

        /// <summary>
        /// Indicates whether payable rebates are able to be calculated on this project
        /// </summary>
        public bool PayableEnabled { get; set; }

        /// <summary>
        /// A quantity scalar variable used in calculating payable rebates. This is defined on the Dorlavex collection - used if using a published collection.
        /// </summary>
        [RequiredIfBoolean("PayableEnabled", true, ErrorMessage = "REQUIRED_PROPERTY")]
        public string PayableQuantityScalarVariable { get; set; }

        /// <summary>
        /// A value scalar variable used in calculating payable rebates. This is defined on the Dorlavex collection - used if using a published collection.
        /// </summary>
        [RequiredIfBoolean("PayableEnabled", true, ErrorMessage = "REQUIRED_PROPERTY")]
        public string PayableValueScalarVariable { get; set; }

        /// <summary>
        /// A transaction group override for calculating receivable rebates. This is defined on the Dorlavex collection - used if using a published collection.
        /// </summary>
        [RequiredIfBoolean("ReceivableEnabled", true, ErrorMessage = "REQUIRED_PROPERTY")]
        public string ReceivableCalculationStream { get; set; }

        /// <summary>
        /// Indicates whether receivable rebates are able to be calculated on this project
        /// </summary>
        public bool ReceivableEnabled { get; set; }

        /// <summary>
        /// A quantity scalar variable used in calculating receivable rebates. This is defined on the Dorlavex collection - used if using a published collection.
        /// </summary>
        [RequiredIfBoolean("ReceivableEnabled", true, ErrorMessage = "REQUIRED_PROPERTY")]
        public string ReceivableQuantityScalarVariable { get; set; }

        /// <summary>
        /// A value scalar variable used in calculating receivable rebates. This is defined on the Dorlavex collection - used if using a published collection.
        /// </summary>
        [RequiredIfBoolean("ReceivableEnabled", true, ErrorMessage = "REQUIRED_PROPERTY")]
        public string ReceivableValueScalarVariable { get; set; }

        /// <summary>
        /// The amount of rules associated with this project.
        /// </summary>
        public int? RuleCount { get; set; }

        /// <summary>
        /// Indicates the ID which matched the schedule created for this project, if applicable.
        /// </summary>
        public int? ScheduleID { get; set; }

        /// <summary>
        /// Indicates the status of the project.
        /// </summary>
        public ProjectStatus? Status { get; set; }
    }
}
