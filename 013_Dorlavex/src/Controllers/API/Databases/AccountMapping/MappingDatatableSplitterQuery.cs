/*
 * Query object carrying the mapping table that MappingDatatableSplitter breaks into per-column
 * tables.
 */
using Shared.CQS;
using System.Data;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases.AccountMapping
{
	public class MappingDatatableSplitterQuery : IQuery<IEnumerable<DataTable>>
	{
		public DataTable MappingTable { get; set; }
	}
}
