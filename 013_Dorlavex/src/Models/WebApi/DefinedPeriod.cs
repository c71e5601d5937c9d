/*
 * A named period definition belonging to a database, optionally tied to a user through UserID. It
 * holds three ranges: current, previous and budget. Each range has a start and an end. Each end is
 * stored as a group of six fields: an actual date, an offset flag, an offset count, an offset
 * period type ID, an offset type and a period name. Only plain data is held here, with no logic
 * tying the fields together.
 */
using Dorlavex.Identity;
using System;

namespace Dorlavex.Models.WebApi
{
    public class DefinedPeriod
    {
        public DateTime? CurrentEndActual { get; set; }
        public bool CurrentEndIsOffset { get; set; }
        public int? CurrentEndOffset { get; set; }
        public int? CurrentEndOffsetPeriodTypeID { get; set; }
        public string CurrentEndOffsetType { get; set; }
        public string CurrentEndPeriodName { get; set; }
        public DateTime? CurrentStartActual { get; set; }
        public bool CurrentStartIsOffset { get; set; }
        public int? CurrentStartOffset { get; set; }
        public int? CurrentStartOffsetPeriodTypeID { get; set; }
        public string CurrentStartOffsetType { get; set; }
        public string CurrentStartPeriodName { get; set; }
        public int DatabaseID { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// IsReversed is a separate flag that is not part of any start or end group.
        /// </summary>
        public bool IsReversed { get; set; }
        public string Name { get; set; }
        public DateTime? PreviousEndActual { get; set; }
        public bool PreviousEndIsOffset { get; set; }
        public int? PreviousEndOffset { get; set; }
        public int? PreviousEndOffsetPeriodTypeID { get; set; }
        public string PreviousEndOffsetType { get; set; }
        public string PreviousEndPeriodName { get; set; }
        public DateTime? PreviousStartActual { get; set; }
        public bool PreviousStartIsOffset { get; set; }
        public int? PreviousStartOffset { get; set; }
        public int? PreviousStartOffsetPeriodTypeID { get; set; }
        public string PreviousStartOffsetType { get; set; }
        public string PreviousStartPeriodName { get; set; }
        public DateTime? BudgetEndActual { get; set; }
        /// <summary>
        /// The budget offset flags are bool? while the current and previous flags are plain bool. A
        /// budget end can therefore be left unset, where the others default to false.
        /// </summary>
        public bool? BudgetEndIsOffset { get; set; }
        public int? BudgetEndOffset { get; set; }
        public int? BudgetEndOffsetPeriodTypeID { get; set; }
        public string BudgetEndOffsetType { get; set; }
        public string BudgetEndPeriodName { get; set; }
        public DateTime? BudgetStartActual { get; set; }
        public bool? BudgetStartIsOffset { get; set; }
        public int? BudgetStartOffset { get; set; }
        public int? BudgetStartOffsetPeriodTypeID { get; set; }
        public string BudgetStartOffsetType { get; set; }
        public string BudgetStartPeriodName { get; set; }
        public int TypeID { get; set; }
        public GlobalIdentifier? UserID { get; set; }
    }
}
