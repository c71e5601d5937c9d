using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Settings for a recurring calculation. This class declares no validation attributes. The
    /// fixed dates, offsets and offset types are all nullable, and nothing here ties them to the
    /// chosen TransactionRange. ScheduleDatabaseBuild may list several database IDs for one
    /// schedule.
    /// </summary>
    public class Schedule
    {
        /// <summary>
        /// If this option is <see cref="CalculationDate.Fixed"/>, then this specifies the Date that is used to post calculations.
        /// </summary>
        public CalculationDate CalculationDate { get; set; }

        /// <summary>
        /// Determines how often calculations will be run for the set schedule.
        /// </summary>
        public ScheduleFrequency Frequency { get; set; }

        /// <summary>
        /// The ID of this schedule
        /// </summary>
        public int ID { get; set; } // Primary Key

        /// <summary>
        /// Determines what should happen when the calculation has completed for the set schedule.
        /// </summary>
        public PostCalculationAction PostCalculationAction { get; set; }

        /// <summary>
        /// A list of the database IDs for the set schedule.
        /// </summary>
        public List<int> ScheduleDatabaseBuild { get; set; }

        /// <summary>
        /// Determines what will be included in the schedule.
        /// Either a project or a list of rebates that can be selected from a given project.
        /// </summary>
        public ScheduleSelection Selection { get; set; }

        /// <summary>
        /// The Timezone used for the set schedule.
        /// If this is null/empty, then the time will be run according to server time.
        /// </summary>
        public string Timezone { get; set; }

        /// <summary>
        /// If the Transaction End is <see cref="TransactionRange.Fixed"/>, then a specific DateTime can be used to set this value.
        /// </summary>
        public DateTime? TransactionEndFixed { get; set; }

        /// <summary>
        /// If the Transaction End is <see cref="TransactionRange.Static"/>, then an integer that represents an offset type can be used to set this value.
        /// </summary>
        public int? TransactionEndOffset { get; set; }

        /// <summary>
        /// If the Transaction End is <see cref="TransactionRange.Static"/>, then a defined offset type can be used to set this value.
        /// </summary>
        public TransactionOffsetType? TransactionEndOffsetType { get; set; }

        /// <summary>
        /// Determines what the start/end of the calculated transactions should be.
        /// </summary>
        public TransactionRange TransactionRange { get; set; }

        /// <summary>
        /// If the Transaction Start is <see cref="TransactionRange.Fixed"/>, then a specific DateTime can be used to set this value.
        /// </summary>
        public DateTime? TransactionStartFixed { get; set; }

        /// <summary>
        /// If the Transaction Start is <see cref="TransactionRange.Static"/>, then an integer that represents an offset type can be used to set this value.
        /// </summary>
        public int? TransactionStartOffset { get; set; }

        /// <summary>
        /// If the Transaction Start is <see cref="TransactionRange.Static"/>, then a defined offset type can be used to set this value.
        /// </summary>
        public TransactionOffsetType? TransactionStartOffsetType { get; set; }
    }
}
