using System;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A named reporting period of a database (current span and the previous span it is compared with, plus an optional
	/// budget span). Each bound is either an actual date or an offset counted in periods of a period type. A null UserID
	/// makes the period shared by every user of the database.
	/// </summary>
	public partial class DefinedPeriod
	{
		public int ID { get; set; }
		public int DatabaseID { get; set; }
		public Nullable<int> UserID { get; set; }
		public string Name { get; set; }
		public int PeriodTypeID { get; set; }
		public bool IsReversed { get; set; }
		public bool CurrentStartIsOffset { get; set; }
		public Nullable<DateTime> CurrentStartActual { get; set; }
		public string CurrentStartOffsetType { get; set; }
		public Nullable<int> CurrentStartOffset { get; set; }
		public Nullable<int> CurrentStartOffsetPeriodTypeID { get; set; }
		public string CurrentStartPeriodName { get; set; }
		public bool CurrentEndIsOffset { get; set; }
		public Nullable<DateTime> CurrentEndActual { get; set; }
		public string CurrentEndOffsetType { get; set; }
		public Nullable<int> CurrentEndOffset { get; set; }
		public Nullable<int> CurrentEndOffsetPeriodTypeID { get; set; }
		public string CurrentEndPeriodName { get; set; }
		public bool PreviousStartIsOffset { get; set; }
		public Nullable<DateTime> PreviousStartActual { get; set; }
		public string PreviousStartOffsetType { get; set; }
		public Nullable<int> PreviousStartOffset { get; set; }
		public Nullable<int> PreviousStartOffsetPeriodTypeID { get; set; }
		public string PreviousStartPeriodName { get; set; }
		public bool PreviousEndIsOffset { get; set; }
		public Nullable<DateTime> PreviousEndActual { get; set; }
		public string PreviousEndOffsetType { get; set; }
		public Nullable<int> PreviousEndOffset { get; set; }
		public Nullable<int> PreviousEndOffsetPeriodTypeID { get; set; }
		public string PreviousEndPeriodName { get; set; }
		public Nullable<bool> BudgetStartIsOffset { get; set; }
		public Nullable<DateTime> BudgetStartActual { get; set; }
		public string BudgetStartOffsetType { get; set; }
		public Nullable<int> BudgetStartOffset { get; set; }
		public Nullable<int> BudgetStartOffsetPeriodTypeID { get; set; }
		public string BudgetStartPeriodName { get; set; }
		public Nullable<bool> BudgetEndIsOffset { get; set; }
		public Nullable<DateTime> BudgetEndActual { get; set; }
		public string BudgetEndOffsetType { get; set; }
		public Nullable<int> BudgetEndOffset { get; set; }
		public Nullable<int> BudgetEndOffsetPeriodTypeID { get; set; }
		public string BudgetEndPeriodName { get; set; }
	}
}
