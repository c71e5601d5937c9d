/*
 * Project that exposes its streams and the sync item names, IDs and source table names it uses.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Models.Project
{
    public interface IProject
	{
		StreamsList Streams { get; set; }
		IEnumerable<string> SyncItemSqlNamesInUse();
		IEnumerable<KeyValuePair<int, string>> FetchSourceItemTableNamesInUse();
		IEnumerable<int> SyncItemIDsInUse();
	}
}
