/*
 * Describes a defined period: its current and previous ranges, and a budget range. Each bound is
 * given either as an actual date or as an offset.
 */
using System;
using Dorlavex.QueryModels;
using Shared.DateTimeProvider;

namespace Dorlavex.Query
{
    public interface IDefinedPeriod
    {
        /// <summary>
        /// Each bound pairs an actual date with an IsOffset flag, an offset count and an offset
        /// type. The current and previous bounds are read-only.
        /// </summary>
        DateTime? CurrentEndActual { get; }
        bool CurrentEndIsOffset { get; }
        int? CurrentEndOffset { get; }
        string CurrentEndOffsetType { get; }
        DateTime? CurrentStartActual { get; }
        bool CurrentStartIsOffset { get; }
        int? CurrentStartOffset { get; }
        string CurrentStartOffsetType { get; }

        bool IsReversed { get; }

        int PeriodTypeID { get; }
        DateTime? PreviousEndActual { get; }
        bool PreviousEndIsOffset { get; }
        int? PreviousEndOffset { get; }
        string PreviousEndOffsetType { get; }
        DateTime? PreviousStartActual { get; }
        bool PreviousStartIsOffset { get; }
        int? PreviousStartOffset { get; }
        string PreviousStartOffsetType { get; }

        /// <summary>
        /// The period names can be set after retrieval, unlike the bounds above.
        /// </summary>
        string CurrentStartPeriodName { get; set; }
        string CurrentEndPeriodName { get; set; }
        string PreviousStartPeriodName { get; set; }
        string PreviousEndPeriodName { get; set; }

        /// <summary>
        /// The budget bounds are all settable and use nullable flags. Each one also carries its own
        /// offset period type id, which the current and previous bounds do not have.
        /// </summary>
        DateTime? BudgetEndActual { get; set; }
        bool? BudgetEndIsOffset { get; set; }
        int? BudgetEndOffset { get; set; }
        int? BudgetEndOffsetPeriodTypeID { get; set; }
        string BudgetEndOffsetType { get; set; }
        string BudgetEndPeriodName { get; set; }
        DateTime? BudgetStartActual { get; set; }
        bool? BudgetStartIsOffset { get; set; }
        int? BudgetStartOffset { get; set; }
        int? BudgetStartOffsetPeriodTypeID { get; set; }
        string BudgetStartOffsetType { get; set; }
        string BudgetStartPeriodName { get; set; }
    }
}
