/*
 * Value-object key for a sync item. Equality always compares ID and AsBudgetItem, and compares
 * BudgetSplitType and WorkingDayCalendarID only for budget items.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Constants;

namespace Dorlavex.Master.Contexts.Item
{
	public class SyncItemKey : ValueObject
	{
		public SyncItemKey(int id, bool asBudgetItem, BudgetSplitType budgetSplitType, int? workingDayCalendarID)
		{
			AsBudgetItem = asBudgetItem;
			BudgetSplitType = budgetSplitType;
			WorkingDayCalendarID = workingDayCalendarID;
			ID = id;
		}

		public int ID { get; }

		public bool AsBudgetItem { get; }

		public BudgetSplitType BudgetSplitType { get; }

		public int? WorkingDayCalendarID { get; }

		protected override IEnumerable<object> GetEqualityComponents()
		{
			yield return ID;
			yield return AsBudgetItem;

			// So two non-budget keys for item 5 are equal even when their split types or calendars
			// differ.
			if (AsBudgetItem)
			{
				yield return BudgetSplitType;
				yield return WorkingDayCalendarID;
			}
		}
	}
}
