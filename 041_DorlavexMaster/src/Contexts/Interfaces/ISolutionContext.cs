using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Shared.ContextHelpers;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts.Interfaces;

/// <summary>
/// Solutions, which are installed templates linking sources, items and dashboards.
/// </summary>
public interface ISolutionContext : IEntityTypeContext<Solution, EFSolution>
{
    void Authorise();
    void Create(Solution model);

    /// <summary>
    /// When keepItems is true, the solution is removed and its items are left in place.
    /// </summary>
    void Delete(int id, bool keepItems = false);

    IEnumerable<Solution> GetAll();

    IList<string> GetAllSolutionNames();

    PageResponse<Solution> GetAll(PageRequest request);

    IEnumerable<Solution> GetAllForSource(int sourceID);

    Solution GetByID(int id);

    /// <param name="solution">The solution to be installed</param>
    /// <param name="mapping">The mapping is used when ever you are installing a solution over an existing solution.
    /// This mapping shows how to maintain the existing database and at a minimum map the source IDs</param>
    void Install(Models.Solutions.Solution solution, Mapping mapping = null);
    /// <summary>
    /// Installs a different version over an existing solution. The mapping keeps the existing
    /// database and maps the source IDs, as it does in Install.
    /// </summary>
    void Upgrade(int solutionID, Models.Solutions.Solution differentVersionSolution, Mapping mapping = null);
	/// <summary>
	/// Removes every solution linked to the source, for example before the source itself is
	/// deleted.
	/// </summary>
	void DeleteAllLinkedToSource(int sourceID);
}
