/*
 * Declares read-only lookups of custom action summaries, listing all or fetching one by id.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts;

public interface ICustomActionRepository
{
    IEnumerable<CustomActionSummary> GetAll();
    CustomActionSummary GetSummaryByID(int id, bool bypassAuth = false);
}
