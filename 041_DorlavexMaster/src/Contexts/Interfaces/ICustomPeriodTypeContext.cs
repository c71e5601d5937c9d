/*
 * Declares operations on custom period types: create, lookup by ID or name, removal by ID, a check
 * for use in a solution, and full or paged listing. Unlike the period context it does not extend
 * IEntityTypeContext.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;
using Shared.Helpers;


namespace Dorlavex.Master.Contexts.Interfaces
{
	public interface ICustomPeriodTypeContext
	{
		void Create(CustomPeriodType customPeriodType);
		IEnumerable<CustomPeriodType> AsEnumerable();
		CustomPeriodType GetByID(int id);
		CustomPeriodType GetByName(string name);
		/// <summary>
		/// Returns an IQueryable of entities rather than models, so callers can compose the query
		/// further.
		/// </summary>
		IQueryable<Entities.CustomPeriodType> GetForSyncItem(string sourceName, string itemName);
		void RemoveById(int id);
		bool IsUsedInSolution(int id);
		IEnumerable<CustomPeriodType> GetAll();
		PageResponse<CustomPeriodType> GetAll(PageRequest request);
	}
}
