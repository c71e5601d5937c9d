/*
 * Declares create, read, update and remove operations for custom periods, where each period
 * belongs to a period type. Periods can be listed by type ID or found by type ID and name. The
 * model and entity classes share the name CustomPeriod and differ only by namespace.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts.Interfaces
{
	public interface ICustomPeriodContext : IEntityTypeContext<CustomPeriod, Entities.CustomPeriod>
	{
		void Create(CustomPeriod customPeriod);
		IEnumerable<CustomPeriod> GetAllForPeriodType(int customPeriodTypeID);
		CustomPeriod GetByID(int customPeriodID);
		CustomPeriod GetForPeriodTypeAndName(int customPeriodTypeID, string name);
		void Update(CustomPeriod customPeriod);
		void Remove(int customPeriodId);
	}
}
